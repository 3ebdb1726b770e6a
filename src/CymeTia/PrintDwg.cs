/*
 * Plots the title-block frames found in the model space of a ZwCAD drawing to PDF through the "DWG
 * To PDF.pc3" device, then stamps a watermark and rotates pages with iTextSharp. The constructor
 * loads frame templates from a preference read through HelloTeamcenter.hello.Tool.getTCPreferences
 * into m_Frame. CheckModelSpaceTitle matches model-space block references against those templates
 * and returns one PrintFrame per match, with its window bounds. MultiSheetPlot2 plots each frame
 * to its own temp PDF through CreatePdf and PdfTo90, then joins the files with mergePDFFiles.
 * MultiSheetPlot instead plots all frames as pages of one document and finishes with PDFWatermark.
 * PrintDoc must be set before any plot method runs, and the constructor does this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.PlottingServices;
using ZwSoft.ZwCAD.Runtime;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace CymeTia
{
    /// <summary>
    /// Holds the document to plot and the frame templates. Every plot method reaches the templates
    /// through CheckModelSpaceTitle, which overwrites their PrintBound on each match.
    /// </summary>
    public class PrintDwg
    {

        /// <summary>
        /// Backing field of PrintDoc. The plot methods take its Database and Name for the
        /// transaction, the plot document name and the output paths.
        /// </summary>
        private ZwSoft.ZwCAD.ApplicationServices.Document m_Doc;
        /// <summary>
        /// Frame templates, each a PrintFrame, filled by the constructor. CheckModelSpaceTitle
        /// searches them in insertion order, so when block names repeat, only the first entry is
        /// ever matched.
        /// </summary>
        private System.Collections.ArrayList m_Frame = null;
        /// <summary>
        /// Preference name passed to getTCPreferences, and also the key used to read the returned
        /// Hashtable.
        /// </summary>
        string CAD_BLOCK_SIZE_MAPPING = "CN_cad_block_size_mapping";
        /// <summary>
        /// Builds the template list before storing doc. A failure while loading preferences is only
        /// logged, so m_Frame keeps whatever entries were already added, possibly none, and then
        /// CheckModelSpaceTitle finds no frames.
        /// </summary>
        public PrintDwg(ZwSoft.ZwCAD.ApplicationServices.Document doc)
        {
            m_Frame = new ArrayList();
            // Messages go to the editor of the active document, which need not be the doc passed
            // in.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                //加载数据字典
                HelloTeamcenter.hello.Tool tool = new HelloTeamcenter.hello.Tool();
                Hashtable hashtable = tool.getTCPreferences(CAD_BLOCK_SIZE_MAPPING);
                // A missing key or an empty array leaves m_Frame empty. A value of another type
                // makes the cast throw, and the catch below handles it.
                String[] blocks = (String[])hashtable[CAD_BLOCK_SIZE_MAPPING];
                if (blocks != null && blocks.Length > 0)
                {
                    foreach (String block in blocks)
                    {

                        ed.WriteMessage("REF=>" + block + "\n");
                        // Each entry must split on '=' into exactly four parts. For example,
                        // "FRAME=1=2=W" gives block name FRAME, media "ISO_expand_1_(2_MM)" and
                        // flag W. Entries with any other part count are skipped without a message.
                        String[] values = block.Split("=".ToCharArray());
                        if (values.Length == 4)
                        {

                            // The fourth part is kept as BlockF. PdfTo90 and PDFWatermark add a
                            // further 90 degrees of page rotation only when it is exactly "W",
                            // compared case-sensitively.
                            if (values[3].Equals("W"))
                            {
                                ed.WriteMessage("REF=90=>\n");
                                // Templates carry no PrintBound yet; CheckModelSpaceTitle fills it
                                // from the matched block reference.
                                m_Frame.Add(new PrintFrame()
                                {
                                    BKName = values[0],
                                    MediaName = String.Format("ISO_expand_{0}_({1}_MM)", values[1], values[2]),
                                    Rotation = PlotRotation.Degrees090,
                                    BlockF = values[3]
                                });
                            }
                            else
                            {
                                ed.WriteMessage("REF=00=>\n");
                                m_Frame.Add(new PrintFrame()
                                {
                                    BKName = values[0],
                                    MediaName = String.Format("ISO_expand_{0}_({1}_MM)", values[1], values[2]),
                                    Rotation = PlotRotation.Degrees090,
                                    BlockF = values[3]
                                });
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Only the stack trace is written, not the exception message.
                ed.WriteMessage(ex.StackTrace);
            }
            // Assigned after the try, so PrintDoc is available even when loading the preference
            // fails.
            PrintDoc = doc;

        }
        /// <summary>
        /// Copies a single-frame PDF to a sibling file whose path has "DWG_PDF" replaced by
        /// "DWG_PDF_M", and returns the new path. Pages of frames flagged "W" are rotated, and the
        /// watermark is centred under every page. For example, "&lt;TEMP&gt;\DWG_PDF__0.pdf"
        /// becomes "&lt;TEMP&gt;\DWG_PDF_M__0.pdf".
        /// </summary>
        public string PdfTo90(string inputfilepath, PrintFrame frame)
        {
            string outputfilepath = null;
            if (frame.BlockF.Equals("W"))
            {
               outputfilepath = inputfilepath.Replace("DWG_PDF", "DWG_PDF_M");
            }
            else
            {
                outputfilepath = inputfilepath.Replace("DWG_PDF", "DWG_PDF_M");
            }
            //旋转角度值
            const int value = 90;
            // Declared outside the try so the catch can close whichever of the two was opened.
            iTextSharp.text.pdf.PdfReader pdfRead = null;
            iTextSharp.text.pdf.PdfStamper pdfStamper = null;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                pdfRead = new iTextSharp.text.pdf.PdfReader(inputfilepath);
                // FileMode.Create overwrites an earlier output of the same name. The stamper
                // writes the file when it is closed.
                pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfRead, new FileStream(outputfilepath, FileMode.Create));

              

                int pageNum = pdfRead.NumberOfPages;
                // iTextSharp numbers pages from 1, so the loop runs from 1 through NumberOfPages
                // inclusive.
                for (int i = 1; i <= pageNum; i++)  //循环每一页加盖水印
                {
                    if (frame.BlockF.Equals("W"))
                    {
                        iTextSharp.text.pdf.PdfDictionary page = pdfRead.GetPageN(i);
                        iTextSharp.text.pdf.PdfNumber rotate = page.GetAsNumber(iTextSharp.text.pdf.PdfName.ROTATE);

                        // Adds 90 to any existing /Rotate value, modulo 360. No entry gives 90, 90
                        // gives 180, and 270 wraps to 0.
                        int page_num = rotate == null ? value : (rotate.IntValue + value) % 360;

                        page.Put(iTextSharp.text.pdf.PdfName.ROTATE, new iTextSharp.text.pdf.PdfNumber(page_num));
                    }
                    // The size is taken from page 1 for every page, so the watermark is centred
                    // using the first page's dimensions.
                    iTextSharp.text.Rectangle pageRect = pdfRead.GetPageSize(1);
                    // Centring example: an 842 x 595 page with a 200 x 100 image places the image
                    // at (321, 247.5).
                    float width = pageRect.Width;
                    float height = pageRect.Height;

                    // The watermark image is built from the resource SY and is created again on
                    // each pass of the loop.
                    iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(HelloTeamcenter.Properties.Resources.SY, BaseColor.WHITE);
                    //水印透明度
                    gif.GrayFill = 20;
                    //水印显示位置
                    gif.SetAbsolutePosition((width - gif.Width) / 2, (height - gif.Height) / 2);

                    // GetUnderContent draws beneath the existing page content, so the plotted
                    // drawing stays on top of the image.
                    PdfContentByte waterMarkContent = pdfStamper.GetUnderContent(i);
                    waterMarkContent.AddImage(gif);
                }
                // The stamper is closed before the reader because closing it writes the output
                // from the reader's pages.
                pdfStamper.Close();
                pdfRead.Close();

                return outputfilepath;
            }
            catch (System.Exception)
            {
                ed.WriteMessage("转换PDF出现异常");
                // On failure, the stamper and reader are closed and the exception goes on to the
                // caller, so no missing or partial file is merged.
                if (null != pdfStamper)
                    pdfStamper.Close();
                if (null != pdfRead)
                    pdfRead.Close();
                throw;
            }

        }
        /// <summary>
        /// Writes the files in fileList into outMergeFile in list order. With exactly one file,
        /// that file is copied as is, keeping all its pages and overwriting any existing
        /// outMergeFile.
        /// </summary>
        public static void mergePDFFiles(PrintFrame[] frames, List<String> fileList, string outMergeFile)
        {
            if (fileList.Count == 1)
            {
                File.Copy(fileList[0], outMergeFile, true);
            }
            else
            {
                //一个空的的文档对象
                Spire.Pdf.PdfDocument outpdf = new Spire.Pdf.PdfDocument();
                // Sources stay open in this list because their pages are drawn as templates into
                // outpdf, which is saved only after the loop.
                List<Spire.Pdf.PdfDocument> pdfs = new List<Spire.Pdf.PdfDocument>();

                //迭代需要合并的PDF，加入的文档对象
                for (int i = 0; i < fileList.Count; i++)
                {
                    Spire.Pdf.PdfDocument pdf = new Spire.Pdf.PdfDocument();
                    pdf.LoadFromFile(fileList[i]);
                    pdfs.Add(pdf);

                    // Each output page takes the size of its source's first page, with zero
                    // margins, and that page is drawn as a template at the origin. Only the first
                    // page of each source is used, so two sources give two pages however many
                    // pages each one has.
                    Spire.Pdf.PdfPageBase page = outpdf.Pages.Add(pdf.Pages[0].Size,new Spire.Pdf.Graphics.PdfMargins(0f));
                    pdf.Pages[0].CreateTemplate().Draw(page,new PointF(0f,0f));
                }

                // Saved only after every source page has been drawn into outpdf.
                outpdf.SaveToFile(outMergeFile);
                outpdf.Close();
                // The loaded files are closed only after the pages drawn from them are saved.
                foreach (Spire.Pdf.PdfDocument pdf in pdfs)
                    pdf.Close();
            }
        }

        /// <summary>
        /// Plots one frame to a single-sheet PDF in the TEMP folder, named by index, then passes it
        /// to PdfTo90 and returns that method's path. Returns an empty string when another plot is
        /// already running, and the plain plotted path if the file is not found after plotting.
        /// </summary>
        public String CreatePdf(PrintFrame frame,int index)
        {
            String outFilePath = "";
            Database db = PrintDoc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The transaction is committed only when plotting and PdfTo90 both succeed; on an
            // exception it is disposed uncommitted in the finally below.
            Transaction trans = db.TransactionManager.StartTransaction();
            //定义图纸及模型空间的对象
            PlotInfo plotInfo = new PlotInfo();
            PlotInfoValidator plotInfoValidator = new PlotInfoValidator();
            PlotEngine pe = null;
            PlotProgressDialog ppd = null;
            short bgp = 0;
            try
            {
                // BACKGROUNDPLOT is saved and set to 0 so the plot runs in the foreground during
                // this call. The finally below restores the saved value on every exit path.
                bgp = (short)Application.GetSystemVariable("BACKGROUNDPLOT");
                Application.SetSystemVariable("BACKGROUNDPLOT", 0);
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                plotInfoValidator.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
                // Only one plot may run per process, and this check guards creating the publish
                // engine.
                if (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting)
                {
                    pe = PlotFactory.CreatePublishEngine();

                    try
                    {
                        // The dialog is set up for one sheet, matching the single page plotted
                        // here.
                        ppd = new PlotProgressDialog(false, 1, true);
                        try
                        {
                            //尝试获得模型空间的对象
                            BlockTableRecord model = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                            //创建以布局为底图的页面设置,PlotFactory     
                            //不用设置原始布局,用当前的布局为底图，注意PlotSettings    
                            //不设置当前布局 
                            Layout lay = trans.GetObject(model.LayoutId, OpenMode.ForRead) as Layout;
                            // The settings start as a copy of the model layout's own settings.
                            // They are applied through plotInfo.OverrideSettings below rather than
                            // written back to the layout.
                            PlotSettings plSet = new PlotSettings(lay.ModelType);
                            plSet.CopyFrom(lay);
                            // Set the plot info
                            PlotSettingsValidator plSetVdr = PlotSettingsValidator.Current;
                            //获得所有的光栅样式相对文件的路径集合  
                            //查找monochrome.ctb  
                            StringCollection styles = plSetVdr.GetPlotStyleSheetList();

                            // Searches the installed style sheets for monochrome.ctb, ignoring
                            // case, so a list holding MONOCHROME.CTB still selects monochrome.ctb.
                            // When it is absent, monochrome.stb is set instead.
                            bool flag = false;
                            foreach (string s_style in styles)
                            {
                                if (string.Compare(s_style, "monochrome.ctb", true) == 0)
                                {
                                    flag = true;
                                }
                            }

                            //set plot devicename 设置绘图设备名 
                            //设置打印设备"DWG To PDF.pc3"  
                            //图幅 
                            plSetVdr.SetPlotConfigurationName(plSet, "DWG To PDF.pc3", frame.MediaName);

                            //set plot window area  
                            plSetVdr.SetPlotWindowArea(plSet, frame.PrintBound);

                            //set plot type 设置绘图类型  
                            plSetVdr.SetPlotType(plSet, ZwSoft.ZwCAD.DatabaseServices.PlotType.Window);

                            if (!flag)
                            {
                                plSetVdr.SetCurrentStyleSheet(plSet, "monochrome.stb");
                            }
                            else
                            {
                                plSetVdr.SetCurrentStyleSheet(plSet, "monochrome.ctb");
                            }

                            //set object for the plot  
                            plSetVdr.SetPlotCentered(plSet, true);

                            // Only a frame whose block name is A4-S, in any letter case, gets the
                            // 90-degree plot rotation here, whereas MultiSheetPlot rotates every
                            // frame.
                            if (frame.BKName.ToUpper().Equals("A4-S"))
                            {
                                plSetVdr.SetPlotRotation(plSet, PlotRotation.Degrees090);
                                ed.WriteMessage("IS A4-S SET Degrees090 ");
                            }
                            //设置使用标准比例  
                            plSetVdr.SetUseStandardScale(plSet, true);
                            //设定标准比例  
                            plSetVdr.SetStdScaleType(plSet, StdScaleType.ScaleToFit);

                            //Get current layout and set it in plotInfo  
                            //由于只有一个布局图纸，不需要考虑循环问题 
                            //所以仅取plotInfo为当前的布局图纸即可 
                            plotInfo.Layout = model.LayoutId;
                            //设置当前布局 
                            LayoutManager.Current.CurrentLayout = lay.LayoutName;
                            //用PlotInfoValidator设置布局图纸设置变更，重生成  
                            plotInfo.OverrideSettings = plSet;
                            //布局图纸为基础重新生成进度条及相关信息  
                            plotInfoValidator.Validate(plotInfo);
                            //***进行将模型空间打印的过程***  
                            //通过PlotInfoValidator和PlotInfo对象 
                            //创建一个PlotEngine  
                            //处理每个骨架（多页的一份图纸，文件)  
                            //处理后得到2个文件，dsd和dst文件  
                            //产生了进度条 
                            //publish the drawing 
                            //初始化所有的进度条信息 
                            ppd.set_PlotMsgString(PlotMessageIndex.DialogTitle, "Custom Plot Progress");
                            ppd.set_PlotMsgString(PlotMessageIndex.CancelJobButtonMessage, "Cancel Job");
                            ppd.set_PlotMsgString(PlotMessageIndex.CancelSheetButtonMessage, "Cancel Sheet");
                            ppd.set_PlotMsgString(PlotMessageIndex.SheetSetProgressCaption, "Sheet Set Progress");
                            ppd.set_PlotMsgString(PlotMessageIndex.SheetProgressCaption, "Sheet Progress");
                            ppd.LowerPlotProgressRange = 0;
                            ppd.UpperPlotProgressRange = 100;
                            ppd.PlotProgressPos = 0;
                            //打开进度条窗体，显示进度条 
                            //正式打印之前，先显示进度条窗体 
                            ppd.OnBeginPlot();
                            ppd.IsVisible = true;


                            //开始打印，图纸将开始打印输出 
                            pe.BeginPlot(ppd, null);
                            //打开一个新的骨架文件 
                            //指定骨架文件的保存路径 
                            //此时将保存为PDF文件 
                            outFilePath = String.Format("{0}\\{1}_{2}.pdf", System.Environment.GetEnvironmentVariable("TEMP").ToString(), "DWG_PDF_",index);

                            // The output path is built from TEMP and the index, because the format
                            // adds an underscore after "DWG_PDF_". For example, index 0 gives
                            // "<TEMP>\DWG_PDF__0.pdf", and distinct indexes keep frames from
                            // overwriting each other. The true argument makes BeginDocument plot
                            // to that file.
                            pe.BeginDocument(plotInfo, PrintDoc.Name, null,
                               1, true, outFilePath);

                            //调进度条开始对每一个图幅开始打印 
                            //进度条相关动态信息的显示和页面的处理 
                            //正式进行布局图纸（骨架）的打印，输出PDF文件  
                            //图幅信息 
                            ppd.StatusMsgString = "Plotting " + PrintDoc.Name.Substring(PrintDoc.Name.LastIndexOf("\\") + 1)
                                        + " - sheet 1 of 1";
                            // The sheet status shows the file name after the last backslash of the
                            // document name.
                            ppd.OnBeginSheet();
                            ppd.LowerSheetProgressRange = 0;
                            ppd.UpperSheetProgressRange = 100;
                            ppd.SheetProgressPos = 0;
                            //打开PlotPageInfo  
                            //PlotPageInfo是关于DSD文件中SheetInfo类型的信息 
                            PlotPageInfo ppi = new PlotPageInfo();
                            //开始打印每一个图幅 
                            pe.BeginPage(ppi, plotInfo, true, null);
                            //开始打印成图 
                            pe.BeginGenerateGraphics(null);
                            //半完成
                            ppd.SheetProgressPos = 50;
                            //完成打印成图 
                            pe.EndGenerateGraphics(null);
                            //完成对每个图幅的打印，此时骨架将会写入PlotPageInfo  
                            pe.EndPage(null);
                            // The settings built for this call are disposed once the page is
                            // finished.
                            plSet.Dispose();
                            //全部完成 
                            ppd.SheetProgressPos = 100;
                            //关闭进度条对象 
                            ppd.OnEndSheet();
                            //完成骨架的打印，完成所有dsd和dst的写入，完成PDF的输出  
                            //完成整图骨架任务后处理工作  
                            pe.EndDocument(null);
                            // The calls close in reverse order of opening: page, sheet, document,
                            // then plot.
                            ppd.PlotProgressPos = 100;
                            //完成进度条对象  
                            ppd.OnEndPlot();
                            //完成打印引擎 
                            pe.EndPlot(null);
                        }
                        finally
                        {
                            //释放图幅进度条 
                            if (null != ppd)
                                ppd.Dispose();
                        }
                        // PdfTo90 runs only when the plotted file exists. Any exception it throws
                        // passes out through the finally blocks, so the transaction is not
                        // committed.
                        if (File.Exists(outFilePath))
                        {
                            outFilePath = PdfTo90(outFilePath, frame);
                        }

                    }
                    finally
                    {
                        //释放打印引擎 
                        if (null != pe)
                            pe.Dispose();
                    }

                }
                else
                {
                    // outFilePath stays empty here, so callers get an empty string.
                    PrintDoc.Editor.WriteMessage("\nAnother plot is in progress.");
                }
                trans.Commit();
            }
            finally
            {
                // Restores the value saved at the start; if reading the variable itself failed,
                // bgp is still 0.
                Application.SetSystemVariable("BACKGROUNDPLOT", bgp);
                if (null != trans)
                    trans.Dispose();
                
            }
            return outFilePath;
        }

        /// <summary>
        /// Plots each found frame to its own temp PDF through CreatePdf, using the frame's position
        /// as the index. It then merges the results into "&lt;TEMP&gt;\&lt;pdfName&gt;.pdf" and
        /// returns that path; for example, pdfName "P" gives "&lt;TEMP&gt;\P.pdf". Returns an empty
        /// string, without writing anything, when no frame is found.
        /// </summary>
        public String MultiSheetPlot2(String pdfName)
        {
            String outFilePath = "";
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PrintFrame[] printFrames = this.CheckModelSpaceTitle();
            if (printFrames.Length < 1) return "";
            //合并
            List<String> fileList = new List<string>();
            for(int fp = 0; fp < printFrames.Length; fp++)
            {
                PrintFrame frame = printFrames[fp];
                // CreatePdf opens its own transaction and plot engine for each frame, so the
                // frames are plotted one after another.
                String pdfPath = CreatePdf(frame,fp);
                ed.WriteMessage("pdfPath =>" + pdfPath + "\n");
                fileList.Add(pdfPath);
            }
            outFilePath = string.Format("{0}\\{1}.pdf", System.Environment.GetEnvironmentVariable("TEMP").ToString(), pdfName);
            ed.WriteMessage("pdfName =>" + outFilePath + "\n");
            // File order, and so page order, follows the model-space order returned by
            // CheckModelSpaceTitle.
            mergePDFFiles(printFrames, fileList, outFilePath);


            return outFilePath;
        }
        /// <summary>
        /// Plots all found frames as pages of one PDF placed beside the drawing, then watermarks it
        /// into a second file. Returns the watermarked path, or the plotted path if watermarking
        /// fails. Returns an empty string when another plot is running or no frame is found.
        /// </summary>
        public String MultiSheetPlot(String pdfName)
        {
            String outFilePath = "";
            Database db = PrintDoc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Transaction trans = db.TransactionManager.StartTransaction();
            //定义图纸及模型空间的对象
            PlotInfo plotInfo = new PlotInfo();
            PlotInfoValidator plotInfoValidator = new PlotInfoValidator();
            PlotEngine pe = null;
            PlotProgressDialog ppd = null;
            short bgp = 0;
            try
            {
                bgp = (short)Application.GetSystemVariable("BACKGROUNDPLOT");
                Application.SetSystemVariable("BACKGROUNDPLOT", 0);
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                plotInfoValidator.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
                if (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting)
                {
                    pe = PlotFactory.CreatePublishEngine();

                    try
                    {
                        // CheckModelSpaceTitle opens a second transaction while this one is still
                        // open. The frame count also sets the number of sheets in the progress
                        // dialog.
                        PrintFrame[] frames = this.CheckModelSpaceTitle();
                        ppd = new PlotProgressDialog(false, frames.Length, true);
                        try
                        {
                            int finishCount = 1;
                            // Returning here skips the commit, though the finally blocks still
                            // dispose the dialog, engine and transaction and restore BACKGROUNDPLOT.
                            if (frames.Length < 1) return "";
                            // Each frame gets new plot settings over the model layout. Only the
                            // first pass starts the plot and the document; later passes only add
                            // pages to it.
                            foreach (PrintFrame frame in frames)
                            {
                                //尝试获得模型空间的对象
                                BlockTableRecord model = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                //创建以布局为底图的页面设置,PlotFactory     
                                //不用设置原始布局,用当前的布局为底图，注意PlotSettings    
                                //不设置当前布局 
                                Layout lay = trans.GetObject(model.LayoutId, OpenMode.ForRead) as Layout;
                                PlotSettings plSet = new PlotSettings(lay.ModelType);
                                plSet.CopyFrom(lay);
                                // Set the plot info
                                PlotSettingsValidator plSetVdr = PlotSettingsValidator.Current;
                                //获得所有的光栅样式相对文件的路径集合  
                                //查找monochrome.ctb  
                                StringCollection styles = plSetVdr.GetPlotStyleSheetList();

                                bool flag = false;
                                foreach (string s_style in styles)
                                {
                                    if (string.Compare(s_style, "monochrome.ctb", true) == 0)
                                    {
                                        flag = true;
                                    }
                                }

                                //set plot devicename 设置绘图设备名
                                //设置打印设备"DWG To PDF.pc3"  
                                //图幅 
                                plSetVdr.SetPlotConfigurationName(plSet, "DWG To PDF.pc3", frame.MediaName);

                                //set plot window area  
                                plSetVdr.SetPlotWindowArea(plSet, frame.PrintBound);

                                //set plot type 设置绘图类型  
                                plSetVdr.SetPlotType(plSet, ZwSoft.ZwCAD.DatabaseServices.PlotType.Window);

                                //set normal paper format 设置绘图类型  
                                plSetVdr.SetPlotRotation(plSet, PlotRotation.Degrees090);
                                // Every frame here has already been given the 90-degree plot
                                // rotation above, unlike in CreatePdf. The style choice then
                                // follows the same monochrome.ctb search.
                                if (!flag)
                                {
                                    plSetVdr.SetCurrentStyleSheet(plSet, "monochrome.stb");
                                }
                                else
                                {
                                    plSetVdr.SetCurrentStyleSheet(plSet, "monochrome.ctb");
                                }

                                //set object for the plot  
                                plSetVdr.SetPlotCentered(plSet, true);
                                //设置使用标准比例  
                                plSetVdr.SetUseStandardScale(plSet, true);
                                //设定标准比例  
                                plSetVdr.SetStdScaleType(plSet, StdScaleType.ScaleToFit);

                                //Get current layout and set it in plotInfo  
                                plotInfo.Layout = model.LayoutId;
                                //设置当前布局 
                                LayoutManager.Current.CurrentLayout = lay.LayoutName;
                                //用PlotInfoValidator设置布局图纸设置变更，重生成  
                                plotInfo.OverrideSettings = plSet;
                                //布局图纸为基础重新生成进度条及相关信息  
                                plotInfoValidator.Validate(plotInfo);
                                // finishCount starts at 1, so this block runs only for the first
                                // frame.
                                if (finishCount == 1)
                                {
                                    //***进行将模型空间打印的过程***  
                                    //通过PlotInfoValidator和PlotInfo对象 
                                    //创建一个PlotEngine  
                                    //处理每个骨架（多页的一份图纸，文件)  
                                    //处理后得到2个文件，dsd和dst文件  
                                    //产生了进度条 
                                    //publish the drawing 
                                    //初始化所有的进度条信息 
                                    ppd.set_PlotMsgString(PlotMessageIndex.DialogTitle, "Custom Plot Progress");
                                    ppd.set_PlotMsgString(PlotMessageIndex.CancelJobButtonMessage, "Cancel Job");
                                    ppd.set_PlotMsgString(PlotMessageIndex.CancelSheetButtonMessage, "Cancel Sheet");
                                    ppd.set_PlotMsgString(PlotMessageIndex.SheetSetProgressCaption, "Sheet Set Progress");
                                    ppd.set_PlotMsgString(PlotMessageIndex.SheetProgressCaption, "Sheet Progress");
                                    ppd.LowerPlotProgressRange = 0;
                                    ppd.UpperPlotProgressRange = 100;
                                    ppd.PlotProgressPos = 0;
                                    //打开进度条窗体，显示进度条 
                                    //正式打印之前，先显示进度条窗体 
                                    ppd.OnBeginPlot();
                                    ppd.IsVisible = true;


                                    //开始打印，图纸将开始打印输出 
                                    pe.BeginPlot(ppd, null);
                                    //打开一个新的骨架文件 
                                    //指定骨架文件的保存路径 
                                    //此时将保存为PDF文件 
                                    outFilePath = PrintDoc.Name.ToUpper().Replace(".DWG", string.Format("{0}{1}",frame.BKName, ".PDF"));
                                    // Only the directory of the upper-cased drawing path survives,
                                    // and the file name becomes pdfName plus "1.PDF". For example,
                                    // "C:\work\part.dwg" with pdfName "P" gives "C:\WORK\P1.PDF".
                                    outFilePath = string.Concat(outFilePath.Substring(0, outFilePath.LastIndexOf('\\') + 1),pdfName, "1.PDF");
                                    
                                    // Every later page goes into this one document.
                                    pe.BeginDocument(plotInfo, PrintDoc.Name, null,
                                       1, true, outFilePath);

                                }

                                //调进度条开始对每一个图幅开始打印 
                                //进度条相关动态信息的显示和页面的处理 
                                //正式进行布局图纸（骨架）的打印，输出PDF文件  
                                //图幅信息 
                                ppd.StatusMsgString = "Plotting " + PrintDoc.Name.Substring(PrintDoc.Name.LastIndexOf("\\") + 1)
                                            + " - sheet "+finishCount+" of "+ frames.Length;
                                // The sheet count starts at 1, so the second of three frames shows
                                // "sheet 2 of 3".
                                ppd.OnBeginSheet();
                                ppd.LowerSheetProgressRange = 0;
                                ppd.UpperSheetProgressRange = 100;
                                // The BeginPage call below marks the page as last only when
                                // finishCount equals the frame count.
                                ppd.SheetProgressPos = 0;
                                //打开PlotPageInfo  
                                //PlotPageInfo是关于DSD文件中SheetInfo类型的信息 
                                PlotPageInfo ppi = new PlotPageInfo();
                                //开始打印每一个图幅 
                                pe.BeginPage(ppi, plotInfo, frames.Length == finishCount, null);
                                //开始打印成图 
                                pe.BeginGenerateGraphics(null);
                                //半完成
                                ppd.SheetProgressPos = 50;
                                //完成打印成图 
                                pe.EndGenerateGraphics(null);
                                //完成对每个图幅的打印，此时骨架将会写入PlotPageInfo  
                                pe.EndPage(null);
                                plSet.Dispose();
                                //全部完成 
                                ppd.SheetProgressPos = 100;
                                //关闭进度条对象 
                                ppd.OnEndSheet();
                                // Incremented after each page so the status text and the last-page
                                // test both use 1-based counts.
                                finishCount++;

                            }
                            //完成骨架的打印，完成所有dsd和dst的写入，完成PDF的输出  
                            //完成整图骨架任务后处理工作  
                            pe.EndDocument(null);
                            ppd.PlotProgressPos = 100;
                            //完成进度条对象  
                            ppd.OnEndPlot();
                            //完成打印引擎 
                            pe.EndPlot(null);
                        }
                        finally
                        {
                            //释放图幅进度条 
                            if (null != ppd)
                                ppd.Dispose();
                        }
                        // The watermarked copy goes to the same path with "1.PDF" replaced by
                        // ".pdf", so "C:\WORK\P1.PDF" becomes "C:\WORK\P.pdf". Passing frames lets
                        // PDFWatermark rotate pages flagged "W" when the page count matches.
                        if (File.Exists(outFilePath))
                        {
                            if(PDFWatermark(outFilePath, outFilePath.Replace("1.PDF", ".pdf"),0,0, frames))
                            {
                                // If watermarking fails, outFilePath keeps the unwatermarked
                                // "1.PDF" path.
                                outFilePath = outFilePath.Replace("1.PDF", ".pdf");
                            }
                        }

                    }
                    finally
                    {
                        //释放打印引擎 
                        if (null != pe)
                            pe.Dispose();
                    }

                }
                else
                {
                    // No plot runs, yet the transaction below is still committed, and outFilePath
                    // stays empty.
                    PrintDoc.Editor.WriteMessage("\nAnother plot is in progress.");
                }
                trans.Commit();
            }
            finally
            {
                Application.SetSystemVariable("BACKGROUNDPLOT", bgp);
                if (null != trans)
                    trans.Dispose();
               
            }
            return outFilePath;
        }


        /// <summary>
        /// Walks model space and returns a PrintFrame for each block reference whose name matches a
        /// template in m_Frame, ignoring letter case. Results follow model-space enumeration order.
        /// References with no match are skipped, and an empty array is returned when none match.
        /// </summary>
        private PrintFrame[] CheckModelSpaceTitle()
        {

            Database db = PrintDoc.Database;
            List<PrintFrame> printFrames = new List<PrintFrame>();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Transaction trans = db.TransactionManager.StartTransaction();
            try
            {

                 BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord modelSpace = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                BlockTableRecordEnumerator btrEnumerator = modelSpace.GetEnumerator();
                while (btrEnumerator.MoveNext())
                {
                    // Every model-space object is opened, but only block references are
                    // considered.
                    Entity entity = trans.GetObject(btrEnumerator.Current, OpenMode.ForRead) as Entity;
                    if (entity is BlockReference)
                    {
                        BlockReference blockReference = entity as BlockReference;
                        int pIndex = -1;
                        // Linear search in which the first template with the same name wins.
                        for (int i=0;i< m_Frame.Count; i++)
                        {
                            if (String.Compare((m_Frame[i] as PrintFrame).BKName,
                                blockReference.Name, true) == 0)
                            {
                                pIndex = i;
                                break;
                            }
                        }
                        if (pIndex > -1)
                        {
                            // Bounds is nullable, so .Value throws InvalidOperationException for a
                            // reference without extents; that exception leaves through the finally
                            // with no commit.
                            Extents2d blockSize = new Extents2d(blockReference.Bounds.Value.MinPoint.X, blockReference.Bounds.Value.MinPoint.Y,
                        blockReference.Bounds.Value.MaxPoint.X, blockReference.Bounds.Value.MaxPoint.Y);
                            (m_Frame[pIndex] as PrintFrame).PrintBound = blockSize;
                            // PrintBound is written onto the shared template before Clone is
                            // called with it, so the template keeps the bound of the last matching
                            // reference across calls.
                            PrintFrame printFrame = new PrintFrame();
                            printFrame.Clone(m_Frame[pIndex] as PrintFrame);
                            ed.WriteMessage("MinPoint=>" + blockReference.Bounds.Value.MinPoint.X + "|"+ blockReference.Bounds.Value.MinPoint.Y);
                            ed.WriteMessage("MaxPoint=>" + blockReference.Bounds.Value.MaxPoint.X + "|" + blockReference.Bounds.Value.MaxPoint.Y);
                            // _X and _Y hold the width and height of the extents; for example, min
                            // (10,20) and max (430,317) give 420 and 297.
                            printFrame._X = blockReference.Bounds.Value.MaxPoint.X - blockReference.Bounds.Value.MinPoint.X;
                            printFrame._Y = blockReference.Bounds.Value.MaxPoint.Y - blockReference.Bounds.Value.MinPoint.Y;
                            printFrames.Add(printFrame);
                        }
                    }
                }
                // The commit ends a walk that changes nothing in model space.
                trans.Commit();
            }
            finally
            {
                if (null != trans)
                    trans.Dispose();
            }

            return printFrames.ToArray();
        }


        /// <summary>
        /// The document whose database and name every plot method uses; the constructor sets it.
        /// </summary>
        public ZwSoft.ZwCAD.ApplicationServices.Document PrintDoc
        {
            get { return m_Doc; }
            set { m_Doc = value; }
        }
        /// <summary>
        /// Stamps the resource watermark under every page of inputfilepath and writes the result to
        /// outputfilepath. When frames has one entry per page, pages whose frame is flagged "W" are
        /// also rotated by 90 degrees. Returns true on success, or false after logging the message
        /// on any exception. Both files are closed in finally, where the output is written.
        /// </summary>
        public bool PDFWatermark(string inputfilepath, string outputfilepath,float top,float left,PrintFrame[] frames)
        {
            iTextSharp.text.pdf.PdfReader pdfRead = null;
            iTextSharp.text.pdf.PdfStamper pdfStamper = null;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                pdfRead = new iTextSharp.text.pdf.PdfReader(inputfilepath);
                //PDF 文档页数  
                int pageCount = pdfRead.NumberOfPages;
                // Page 1's size positions the watermark on every page.
                iTextSharp.text.Rectangle pageRect = pdfRead.GetPageSize(1);
                float width = pageRect.Width;
                float height = pageRect.Height;
                ed.WriteMessage(string.Format("\nwidth = {0}/height = {1}\n", width, height));

                pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfRead, new FileStream(outputfilepath, FileMode.Create));
                iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(HelloTeamcenter.Properties.Resources.SY, BaseColor.WHITE);
                gif.GrayFill = 20;
                // A left of 0 or less centres the image horizontally and then shifts it by left;
                // for example, width 842, image 200 and left -10 give x 311. A positive left is
                // used as the absolute x, and top moves the image down from the vertical centre.
                if (left <= 0)
                {
                    left = width / 2 - gif.Width / 2 + left;
                }
                gif.SetAbsolutePosition(left, height / 2 - gif.Height / 2 - top);
                for (int i = 1; i <= pageCount; i++)  //循环每一页加盖水印
                {
                    iTextSharp.text.pdf.PdfDictionary page = pdfRead.GetPageN(i);
                    // Pages map to frames by position, page i to frames[i - 1]. With a null array
                    // or a length mismatch, no page is rotated.
                    if (frames != null && frames.Length == pageCount)
                    {
                        if (frames[i - 1].BlockF.Equals("W"))
                        {
                            iTextSharp.text.pdf.PdfNumber rotate = page.GetAsNumber(iTextSharp.text.pdf.PdfName.ROTATE);
                            // Same arithmetic as PdfTo90: no entry gives 90, and 270 wraps to 0.
                            int page_num = rotate == null ? 90 : (rotate.IntValue + 90) % 360;
                            page.Put(iTextSharp.text.pdf.PdfName.ROTATE, new iTextSharp.text.pdf.PdfNumber(page_num));
                        }
                    }
                    // The same positioned image is added to every page, beneath the existing
                    // content.
                    PdfContentByte waterMarkContent = pdfStamper.GetUnderContent(i);
                    waterMarkContent.AddImage(gif);

                }
                // Returned before finally closes the stamper, which is the step that writes the
                // output file.
                return true;
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\n" + ex.Message.Trim() + "\n");
                // MultiSheetPlot treats false as a reason to keep returning the unwatermarked
                // input path.
                return false;
            }
            finally
            {
                if (null != pdfStamper)
                    pdfStamper.Close();
                if (null != pdfRead)
                    pdfRead.Close();
            }

        }


    }
}
