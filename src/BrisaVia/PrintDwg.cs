/*
 * Plots the model space of a ZwCAD document to a PDF, with one page for each recognised
 * title-block reference. The constructor fills a fixed table of PrintFrame templates keyed by
 * block name, each holding a paper media name and a rotation. MultiSheetPlot first calls
 * CheckModelSpaceTitle, which scans model space for block references whose names match a template,
 * ignoring case. That method returns copies of the matching templates, each carrying its
 * reference's bounding box. MultiSheetPlot then drives the publish engine: BeginPlot and
 * BeginDocument once on the first frame, BeginPage to EndPage for each frame, then EndDocument and
 * EndPlot. BACKGROUNDPLOT is set to 0 for the run and written back before the transaction commits.
 */
namespace BrisaVia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.EditorInput;
    using ZwSoft.ZwCAD.GraphicsInterface;
    using ZwSoft.ZwCAD.PlottingServices;
    using ZwSoft.ZwCAD.Runtime;
    using ZwSoft.ZwCAD.Geometry;
    using ZwSoft.ZwCAD.ApplicationServices;
    using ZwSoft.ZwCAD.Windows;

    /// <summary>
    /// 图纸文件打印操作.
    /// </summary>
    public class PrintDwg
    {
        /// <summary>
        /// 打印的图纸.
        /// </summary>
        private Document printDoc;

        /// <summary>
        /// 打印图框集合.
        /// </summary>
        private ArrayList m_Frame = null;

        /// <summary>
        /// 打印图纸.
        /// </summary>
        /// <param name="doc">需要打印的图纸</param>
        public PrintDwg(Document doc)
        {
            // 图框集合初始化
            m_Frame = new ArrayList();

            // KHGY-TH
            this.m_Frame.Add(new PrintFrame()
            {
                BKName = "KHGY-TH",
                MediaName = "ISO_expand_A4_(297.00_x_210.00_MM)",
                Rotation = PlotRotation.Degrees000
            });

            // KHGY-TK
            this.m_Frame.Add(new PrintFrame()
            {
                BKName = "KHGY-TK",
                MediaName = "ISO_expand_A4_(297.00_x_210.00_MM)",
                Rotation = PlotRotation.Degrees000
            });

            // KHTH-H
            this.m_Frame.Add(new PrintFrame()
            {
                BKName = "KHTH-H",
                MediaName = "ISO_expand_A4_(297.00_x_210.00_MM)",
                Rotation = PlotRotation.Degrees000
            });

            // KHTH-H-A3
            this.m_Frame.Add(new PrintFrame()
            {
                BKName = "KHTH-H-A3",
                MediaName = "ISO_expand_A3_(420.00_x_297.00_MM)",
                Rotation = PlotRotation.Degrees000
            });

            // KHTH-Z
            this.m_Frame.Add(new PrintFrame()
            {
                BKName = "KHTH-Z",
                MediaName = "ISO_expand_A4_(297.00_x_210.00_MM)",
                Rotation = PlotRotation.Degrees090
            });

            // KHTH-Z-A3
            this.m_Frame.Add(new PrintFrame()
            {
                BKName = "KHTH-Z-A3",
                MediaName = "ISO_expand_A3_(420.00_x_297.00_MM)",
                Rotation = PlotRotation.Degrees090
            });

            // 输出的图纸
            this.PrintDoc = doc;
        }

        /// <summary>
        /// 多页打印.
        /// </summary>
        public string MultiSheetPlot()
        {
            // Stays empty when no title block is found or another plot is already running, so the
            // caller gets an empty string in those cases.
            string strFileName = "";
            // All reads and writes go through the document held in PrintDoc, so it must be set
            // before this method runs.
            Database db = PrintDoc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Saves the current BACKGROUNDPLOT value so it can be restored at the end; setting
                // it to 0 keeps the plot in the foreground while the engine is driven step by step
                // below.
                short bp = (short)Application.GetSystemVariable("BACKGROUNDPLOT");
                Application.SetSystemVariable("BACKGROUNDPLOT", 0);

                // The block table is read once here and reused on every loop pass to reach the
                // model space record.
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);

                // A single PlotInfo and validator serve every sheet; each loop pass overwrites
                // Layout and OverrideSettings before validating again.
                PlotInfo plotInfo = new PlotInfo();
                PlotInfoValidator piv = new PlotInfoValidator();
                // Lets the validator match the requested media name against the media the PDF
                // device offers.
                piv.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;

                // Has to check the ProcessPlotState and ensure the plot engine is not in a plotting-in-process state
                if (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting)
                {
                    // One publish engine serves the whole multi-sheet job, so all pages end up in
                    // the single document begun on the first sheet.
                    using (PlotEngine pe = PlotFactory.CreatePublishEngine())
                    {
                        // Create a Progress dialog to provide info and allow the user to cancel
                        PrintFrame[] printFrame = CheckModelSpaceTitle();
                        // The dialog is sized with the number of frames found, which is also the
                        // sheet count shown in the status text.
                        using (PlotProgressDialog ppd = new PlotProgressDialog(false, printFrame.Length, true))
                        {
                            // One-based number of the sheet being plotted; the value 1 marks the
                            // pass that begins the plot and the output document.
                            int numSheets = 1;
                            // With zero frames the engine is never started, nothing is written,
                            // and strFileName stays empty.
                            if (printFrame.Length >= 1)
                            {
                                // 遍历所有的打印图框
                                foreach (PrintFrame printFrameModel in printFrame)
                                {
                                    // 模型空间
                                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                    // Every frame uses the same model space layout; the pages
                                    // differ only in the window, media and rotation set below.
                                    Layout layout = (Layout)trans.GetObject(btr.LayoutId, OpenMode.ForRead);

                                    // A fresh PlotSettings copied from the layout is passed as an
                                    // override, so the layout's own stored settings are not
                                    // edited.
                                    PlotSettings plotSetting = new PlotSettings(layout.ModelType);
                                    plotSetting.CopyFrom(layout);
                                    PlotSettingsValidator psv = PlotSettingsValidator.Current;

                                    // Checks whether the system offers monochrome.ctb, comparing
                                    // names without regard to case, to choose between the ctb and
                                    // stb style sheet.
                                    StringCollection lstStyles = psv.GetPlotStyleSheetList();
                                    bool isMono = false;
                                    // The loop does not stop at the first hit; isMono ends true if
                                    // any entry matches.
                                    foreach (string sheet in lstStyles)
                                    {
                                        if (string.Compare(sheet, "monochrome.ctb", true) == 0)
                                        {
                                            isMono = true;
                                        }
                                    }

                                    // Sends the output to the DWG To PDF device with the frame's
                                    // paper size; for example, a KHTH-Z-A3 block gets the A3 media
                                    // and 90-degree rotation from its template.
                                    psv.SetPlotConfigurationName(plotSetting, "DWG To PDF.pc3", printFrameModel.MediaName);

                                    // The window is the block reference's bounding box as found by
                                    // CheckModelSpaceTitle, so only the area inside that title
                                    // block is plotted.
                                    psv.SetPlotWindowArea(plotSetting, printFrameModel.PrintBound);

                                    // Use Window type as plot area
                                    psv.SetPlotType(plotSetting, PlotType.Window);

                                    // Use Monochrome plot style
                                    if (isMono)
                                        psv.SetCurrentStyleSheet(plotSetting, "monochrome.ctb");
                                    else
                                        psv.SetCurrentStyleSheet(plotSetting, "monochrome.stb");

                                    // Center plot
                                    psv.SetPlotCentered(plotSetting, true);

                                    // USe Standard scale
                                    psv.SetUseStandardScale(plotSetting, true);

                                    // Scale to fit the paper
                                    psv.SetStdScaleType(plotSetting, StdScaleType.ScaleToFit);

                                    // 图纸打印方向
                                    psv.SetPlotRotation(plotSetting, printFrameModel.Rotation);

                                    // Set the cusomized settings into the PlotInfo
                                    plotInfo.Layout = btr.LayoutId;
                                    // Makes the model layout current before the settings are
                                    // validated and plotted.
                                    LayoutManager.Current.CurrentLayout = layout.LayoutName;

                                    // Applies the customised settings on top of the layout;
                                    // Validate then checks and completes them before BeginDocument
                                    // and BeginPage read plotInfo.
                                    plotInfo.OverrideSettings = plotSetting;
                                    piv.Validate(plotInfo);

                                    // First sheet only - Set the progress dialog properties and begin the plot
                                    if (numSheets == 1)
                                    {
                                        // Dialog captions and the overall 0 to 100 progress range
                                        // are set only once, on the first sheet.
                                        ppd.set_PlotMsgString(PlotMessageIndex.DialogTitle, "Custom Plot Progress");
                                        ppd.set_PlotMsgString(PlotMessageIndex.CancelJobButtonMessage, "Cancel Job");
                                        ppd.set_PlotMsgString(PlotMessageIndex.CancelSheetButtonMessage, "Cancel Sheet");
                                        ppd.set_PlotMsgString(PlotMessageIndex.SheetSetProgressCaption, "Sheet Set Progress");
                                        ppd.set_PlotMsgString(PlotMessageIndex.SheetProgressCaption, "Sheet Progress");
                                        ppd.LowerPlotProgressRange = 0;
                                        ppd.UpperPlotProgressRange = 100;
                                        ppd.PlotProgressPos = 0;

                                        // Let's start the plot, at last. Display the modeless progress dialog first
                                        ppd.OnBeginPlot();
                                        // The dialog is shown before BeginPlot so progress is
                                        // visible from the start of the job.
                                        ppd.IsVisible = true;
                                        // BeginPlot and BeginDocument run only on the first sheet;
                                        // later sheets go straight to BeginPage inside the same
                                        // document.
                                        pe.BeginPlot(ppd, null);

                                        // strFileName为输出的PDF路径和文件名
                                        strFileName = PrintDoc.Name.ToUpper().Replace(".DWG", string.Format("{0}{1}", printFrameModel.BKName, ".PDF"));

                                        // Begin the output document
                                        pe.BeginDocument(plotInfo, PrintDoc.Name, null, 1, true, strFileName);
                                    }

                                    // Shows the document name after its last backslash, for
                                    // example "Plotting PLAN.dwg - sheet 2 of 3"; with no
                                    // backslash, LastIndexOf returns -1 and the whole name is
                                    // shown.
                                    ppd.StatusMsgString = "Plotting " + PrintDoc.Name.Substring(PrintDoc.Name.LastIndexOf(@"\") + 1) +
                                    " - sheet " + numSheets.ToString() + " of " + printFrame.Length.ToString();

                                    // Sheet progress is reset to 0 to 100 for each page.
                                    ppd.OnBeginSheet();
                                    ppd.LowerSheetProgressRange = 0;
                                    ppd.UpperSheetProgressRange = 100;
                                    ppd.SheetProgressPos = 0;

                                    PlotPageInfo ppi = new PlotPageInfo();
                                    // The third argument marks the final page: it is true only
                                    // when numSheets equals the number of frames.
                                    pe.BeginPage(ppi, plotInfo, (printFrame.Length == numSheets), null);
                                    pe.BeginGenerateGraphics(null);
                                    // The sheet bar is moved halfway between starting and ending
                                    // graphics generation.
                                    ppd.SheetProgressPos = 50;
                                    pe.EndGenerateGraphics(null);

                                    // Finish the sheet
                                    pe.EndPage(null);
                                    // Each pass creates its own PlotSettings, so it is disposed
                                    // here once its page is finished.
                                    plotSetting.Dispose();
                                    ppd.SheetProgressPos = 100;
                                    ppd.OnEndSheet();
                                    // After the last pass, numSheets equals the frame count plus
                                    // one.
                                    numSheets += 1;
                                }

                                // Finish the document and the plot
                                pe.EndDocument(null);
                                // The document is ended before the plot, the reverse of the order
                                // in which they were begun.
                                ppd.PlotProgressPos = 100;
                                ppd.OnEndPlot();
                                pe.EndPlot(null);
                            }
                        }
                    }
                }
                else
                {
                    // When the engine is busy nothing is plotted and the method returns an empty
                    // string.
                    PrintDoc.Editor.WriteMessage("\nAnother plot is in progress.");
                }

                // Restores the saved BACKGROUNDPLOT value in both branches.
                Application.SetSystemVariable("BACKGROUNDPLOT", bp);

                trans.Commit();
            }

            // Returns the single PDF path built on the first sheet: the document name upper-cased
            // with ".DWG" replaced by the first frame's BKName plus ".PDF". For example,
            // C:\A\PLAN.dwg with a KHTH-H frame becomes C:\A\PLANKHTH-H.PDF.
            return strFileName;
        }

        /// <summary>
        /// 检查图纸包含的图框.
        /// </summary>
        /// <returns></returns>
        private PrintFrame[] CheckModelSpaceTitle()
        {
            Database db = PrintDoc.Database;
            // Frames are returned in model-space iteration order; two references to the same block
            // yield two pages.
            List<PrintFrame> printFrame = new List<PrintFrame>();

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord record = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // Visits every object in model space; only block references are examined further.
                foreach (ObjectId cur in record)
                {
                    // Objects that are not entities give null here, and the type test below is
                    // false for null.
                    Entity obj = trans.GetObject(cur, OpenMode.ForRead) as Entity;

                    // 检查是否是块参照
                    if (obj is BlockReference)
                    {
                        // 模块参考
                        BlockReference bfr = obj as BlockReference;

                        // 查找图框
                        int index = -1;
                        // A linear search for the first template whose BKName equals the
                        // reference's block name, ignoring case; index stays -1 when nothing
                        // matches.
                        for (int indexV = 0; indexV < m_Frame.Count; indexV++)
                        {
                            if (string.Compare((m_Frame[indexV] as PrintFrame).BKName, bfr.Name, true) == 0)
                            {
                                index = indexV;
                                break;
                            }
                        }

                        // 是否存在
                        if (index > -1)
                        {
                            // 当前图框区域
                            Extents2d extends = new Extents2d(bfr.Bounds.Value.MinPoint.X, bfr.Bounds.Value.MinPoint.Y, bfr.Bounds.Value.MaxPoint.X, bfr.Bounds.Value.MaxPoint.Y);
                            (m_Frame[index] as PrintFrame).PrintBound = extends;

                            // The template's PrintBound is overwritten by every matching
                            // reference, so the copy is what keeps this reference's own bounds for
                            // plotting.
                            PrintFrame temp = new PrintFrame();
                            temp.Clone(m_Frame[index] as PrintFrame);
                            printFrame.Add(temp);
                        }
                    }
                }

                // Only reads were made, so committing simply closes the transaction.
                trans.Commit();
            }

            return printFrame.ToArray();
        }

        /// <summary>
        /// 设置输出的Doc.
        /// </summary>
        public Document PrintDoc
        {
            // Both plotting methods read their Database, Name and Editor from this property.
            get { return this.printDoc; }
            set { this.printDoc = value; }
        }
    }
}
