/*
 * Tests PDF export end to end. Open writes DR.DWG into the harness folder from the sample, with
 * the item id changed to DR-1000 and the A3 frame insert replaced. Each test then logs in and runs
 * a command or a PrintDwg plot. It checks the output's shown page sizes and watermark with
 * PDFsharp, and the PDF datasets related to DR-1000 on the server. Open changes the process's
 * current directory, and Dispose restores it after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using S8.Services.Strong.Bypass;
using Teamcenter.ClientX;
using Teamcenter.Services.Strong.Core;
using Teamcenter.Services.Strong.Core._2007_01.DataManagement;
using Teamcenter.Services.Strong.Core._2007_06.DataManagement;
using Teamcenter.Soa.Client;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Client.Model.Strong;
using Xunit;
using CadApplication = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace HelloTeamcenter.Tests
{
    /// <summary>
    /// SAVE_PDF_TO_TC, SAVE_PDF_TO_TC_TEST and the public plot calls. The drawings are the sample with the title block
    /// of the seeded DR-1000/A (released, a JK8_AutoCAD dataset on it) and the preference's frames A3 (W) and A4 (H).
    /// They are opened by a bare name in their folder: the plot calls that write next to the drawing cut the path at
    /// its last '\' or upper-case it, so only such a name keeps a Unix folder intact.
    /// </summary>
    public class PdfTests : IDisposable
    {
        /// <summary>
        /// This is the exact insert text in sample.dwg that Open replaces: passing A3 keeps the
        /// frame, and passing "" removes it.
        /// </summary>
        const string A3 = "<insert block=\"A3\" x=\"0\" y=\"0\" />";
        /// <summary>
        /// Adds an A4 definition 297 wide and 210 high and inserts it at x=500, beside the A3 at
        /// the origin, so a plot finds two frames and makes two pages.
        /// </summary>
        const string A3A4 = "<block name=\"A4\" width=\"297\" height=\"210\" />" + A3 + "<insert block=\"A4\" x=\"500\" y=\"0\" />";
        /// <summary>
        /// This is the expected object string of the uploaded dataset and the name of the PDF left
        /// in TEMP.
        /// </summary>
        const string PdfName = "TZ-P-1000-支架-CP-01-张三-20240520";
        static readonly string Temp = Environment.GetEnvironmentVariable("TEMP");
        /// <summary>
        /// Captured at construction so that Dispose can undo Open's change; xUnit makes a new
        /// instance per test and disposes it afterwards.
        /// </summary>
        readonly string cwd = Environment.CurrentDirectory;

        public void Dispose() => Environment.CurrentDirectory = cwd;

        static void Open(string folder, string frames, string drawing = null)
        {
            // DR.DWG, sample.dwg and the open below resolve in this folder.
            Environment.CurrentDirectory = folder;
            // A drawing text that is given is written as it is, and frames is then ignored.
            // Otherwise HT-1001 becomes DR-1000 and the A3 insert becomes frames.
            File.WriteAllText("DR.DWG", drawing ?? File.ReadAllText("sample.dwg").Replace("HT-1001", "DR-1000").Replace(A3, frames));
            CadApplication.DocumentManager.Open("DR.DWG", false);
        }

        /// <summary>Each page's size in mm as shown, i.e. turned by its /Rotate.</summary>
        static string[] Pages(string pdf) => PdfReader.Open(pdf, PdfDocumentOpenMode.Import).Pages.Cast<PdfPage>().Select(p =>
        {
            // MediaBox is in points, 72 to the inch; dividing by 72 and multiplying by 25.4 gives
            // millimetres, e.g. 841.89 pt gives 297.
            double w = Math.Round(p.MediaBox.Width / 72 * 25.4), h = Math.Round(p.MediaBox.Height / 72 * 25.4);
            // A /Rotate of 90 or 270 swaps the two values, so a 420x297 box rotated by 90 shows as
            // 297x420. A missing /Rotate reads as 0.
            return p.Elements.GetInteger("/Rotate") % 180 == 0 ? w + "x" + h : h + "x" + w;
        }).ToArray();

        /// <summary>
        /// Every page draws the watermark (the plot itself draws nothing): an image XObject of the size of the plug-in's
        /// SY resource, among the page's XObjects or inside one of its form XObjects (a merged page is drawn as a form).
        /// </summary>
        static bool Watermarked(string pdf)
        {
            // SY is not public, so reflection fetches it. Only its pixel width and height are
            // compared with each image XObject's /Width and /Height.
            var sy = (System.Drawing.Bitmap)typeof(Teamcenter.Hello.Hello).Assembly.GetType("HelloTeamcenter.Properties.Resources")
                .GetProperty("SY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Recurses into form XObjects through their /Resources. Null resources, or resources
            // without /XObject, count as not drawing the watermark.
            bool Draws(PdfDictionary resources) =>
                resources?.Elements.GetDictionary("/XObject") is PdfDictionary xobjects && xobjects.Elements.Keys.Select(k => xobjects.Elements.GetDictionary(k))
                    .Any(x => x.Elements.GetName("/Subtype") == "/Image"
                        ? x.Elements.GetInteger("/Width") == sy.Width && x.Elements.GetInteger("/Height") == sy.Height
                        : Draws(x.Elements.GetDictionary("/Resources")));
            // Every page must pass; a PDF with no pages counts as watermarked.
            return PdfReader.Open(pdf, PdfDocumentOpenMode.Import).Pages.Cast<PdfPage>().All(p => Draws(p.Elements.GetDictionary("/Resources")));
        }

        /// <summary>The server's PDF datasets under JK8PdfFileRelation of DR-1000/A, their ref_list loaded.</summary>
        static Dataset[] PdfDatasets()
        {
            var dm = DataManagementService.getService(Session.getConnection());
            // This runs on the current session, which the tests have opened with cad.Login before
            // calling it.
            Item item = dm.GetItemFromId(new[] { new GetItemFromIdInfo { ItemId = "DR-1000" } }, 1, null).Output[0].Item;
            // Revision_list is read below, so its property is loaded first.
            dm.GetProperties(new ModelObject[] { item }, new[] { "revision_list" });
            var pref = new ExpandGRMRelationsPref { Info = new[] { new RelationAndTypesFilter2 { RelationName = "JK8PdfFileRelation", ObjectTypeNames = new[] { "PDF" } } } };
            // Output[0] and OtherSideObjData[0] take the first revision in the list and the only
            // filter given.
            ModelObject[] found = dm.ExpandGRMRelationsForPrimary(item.Revision_list, pref).Output[0].OtherSideObjData[0].OtherSideObjects;
            dm.GetProperties(found, new[] { "ref_list" });
            return found.Cast<Dataset>().ToArray();
        }

        static byte[] Stored(Dataset ds) =>
            File.ReadAllBytes(new FileManagementUtility(Session.getConnection()).GetFiles(ds.Ref_list).GetFiles().Single().FullName);

        [Fact]
        public void Save_pdf_to_tc_uploads_the_plot_to_a_PDF_dataset_and_a_second_run_replaces_its_file()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes())
            {
                string pdf = Temp + "/" + PdfName + ".pdf";
                // Deleting first ensures the checks read this run's file, not one left by an
                // earlier run.
                File.Delete(pdf);
                Open(cad.Folder, A3);
                cad.Login();
                cad.Hello.savePDFToTc();
                Assert.Equal(new[] { "297x420" }, Pages(pdf));
                Assert.True(Watermarked(pdf));
                Dataset first = PdfDatasets().Single();
                Assert.Equal(PdfName, first.Object_string);
                Assert.Equal(File.ReadAllBytes(pdf), Stored(first));
                // The file uid tells stored files apart. A new uid after the second run, with
                // Single still passing, shows the file was replaced in the same dataset.
                string firstFile = first.Ref_list.Single().Uid;

                cad.Hello.savePDFToTc();
                Dataset again = PdfDatasets().Single();
                Assert.NotEqual(firstFile, again.Ref_list.Single().Uid);
                Assert.Equal(File.ReadAllBytes(pdf), Stored(again));
                // The revision is released: the relation could only be made with the bypass on, and it is off again.
                Assert.Equal(new[] { "上传PDF成功！", "上传PDF成功！" }, boxes.Texts);
                Assert.False(S8SoaBypassServiceService.getService(Session.getConnection()).AskBypass());
            }
        }

        [Fact]
        public void Save_pdf_to_tc_is_refused_when_another_user_has_the_pdf_checked_out()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes())
            {
                Open(cad.Folder, A3);
                cad.Login();
                cad.Hello.savePDFToTc();
                Dataset pdf = PdfDatasets().Single();
                string file = pdf.Ref_list.Single().Uid;
                // The first user checks the dataset out, so the save under the second login meets
                // another user's check-out.
                ReservationService.getService(Session.getConnection()).Checkout(new ModelObject[] { pdf }, "", "");

                cad.Login("lisi", "654321", "Engineering", "Designer");
                cad.Hello.savePDFToTc();
                Assert.Equal(new[] { "上传PDF成功！", "该PDF图纸已被其他用户签出,无法保存到系统!" }, boxes.Texts);
                // The uid is unchanged, so the refused save left the stored file alone.
                Assert.Equal(file, PdfDatasets().Single().Ref_list.Single().Uid);
            }
        }

        [Fact]
        public void Save_pdf_to_tc_on_a_drawing_without_frame_uploads_nothing()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes())
            {
                // An empty frames text removes the only frame, so the command prints the
                // missing-path message and shows no box.
                Open(cad.Folder, "");
                cad.Login();
                cad.Hello.savePDFToTc();
                Assert.Contains("导出文件路径不存在", cad.Output);
                Assert.Empty(boxes.Texts);
                Assert.Empty(PdfDatasets());
            }
        }

        [Fact]
        public void Save_pdf_to_tc_for_a_revision_the_item_lacks_uploads_nothing()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes())
            {
                // The title block's 版本 is set to B, a revision DR-1000 lacks, so the command stops
                // with its console message before any upload.
                Open(cad.Folder, null, File.ReadAllText(cad.Folder + "/sample.dwg").Replace("HT-1001", "DR-1000").Replace("\"版本\" text=\"A\"", "\"版本\" text=\"B\""));
                cad.Login();
                cad.Hello.savePDFToTc();
                Assert.Contains("Item没有对应版本", cad.Output);
                Assert.Empty(boxes.Texts);
                Assert.Empty(PdfDatasets());
            }
        }

        [Fact]
        public void Save_pdf_to_tc_test_merges_one_page_per_frame_into_TEMP_TEST_pdf()
        {
            using (var cad = new Cad())
            {
                // Deleting first keeps an old TEST.pdf from passing the checks.
                File.Delete(Temp + "/TEST.pdf");
                Open(cad.Folder, A3A4);
                cad.Login();
                cad.Hello.savePDFToTcTest();
                // Pages follow the two frames: the A3 page shows 297x420 and the A4 page shows
                // 297x210.
                Assert.Equal(new[] { "297x420", "297x210" }, Pages(Temp + "/TEST.pdf"));
                Assert.True(Watermarked(Temp + "/TEST.pdf"));
                Assert.Empty(PdfDatasets());
            }
        }

        [Fact]
        public void CymeTia_MultiSheetPlot_writes_one_watermarked_pdf_next_to_the_drawing()
        {
            using (var cad = new Cad())
            {
                Open(cad.Folder, A3A4);
                cad.Login();
                // The result is the bare file name, the argument plus .pdf, and the file is
                // written in the drawing's folder.
                Assert.Equal("OUT.pdf", new CymeTia.PrintDwg(cad.Document).MultiSheetPlot("OUT"));
                Assert.Equal(new[] { "297x420", "297x210" }, Pages(cad.Folder + "/OUT.pdf"));
                Assert.True(Watermarked(cad.Folder + "/OUT.pdf"));
            }
        }

        [Fact]
        public void CymeTia_MultiSheetPlot_restores_BACKGROUNDPLOT_after_a_watermarked_plot()
        {
            using (var cad = new Cad())
            {
                Open(cad.Folder, A3);
                cad.Login();
                // Setting 2 before the plot and reading it after shows that the plot leaves the
                // variable as it found it.
                CadApplication.SetSystemVariable("BACKGROUNDPLOT", (short)2);
                Assert.Equal("OUT.pdf", new CymeTia.PrintDwg(cad.Document).MultiSheetPlot("OUT"));
                Assert.Equal((short)2, CadApplication.GetSystemVariable("BACKGROUNDPLOT"));
            }
        }

        [Fact]
        public void BrisaVia_MultiSheetPlot_plots_its_built_in_frames_next_to_the_drawing()
        {
            using (var cad = new Cad())
            {
                // The whole drawing is given, and it holds only two frames: KHGY-TH, 297 wide and
                // 210 high at the origin, and KHTH-Z-A3, 297 wide and 420 high at x=400.
                Open(cad.Folder, null, "<drawing><block name=\"KHGY-TH\" width=\"297\" height=\"210\" /><block name=\"KHTH-Z-A3\" width=\"297\" height=\"420\" />" +
                    "<insert block=\"KHGY-TH\" x=\"0\" y=\"0\" /><insert block=\"KHTH-Z-A3\" x=\"400\" y=\"0\" /></drawing>");
                // The name joins DR from DR.DWG with KHGY-TH and ends in .PDF.
                Assert.Equal("DRKHGY-TH.PDF", new BrisaVia.PrintDwg(cad.Document).MultiSheetPlot());
                // The second page shows 420x297 although its block is 297 wide and 420 high.
                Assert.Equal(new[] { "297x210", "420x297" }, Pages(cad.Folder + "/DRKHGY-TH.PDF"));
            }
        }
    }
}
