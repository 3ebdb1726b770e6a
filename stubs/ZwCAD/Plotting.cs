// Stand-in for the ZwCAD .NET API (not ZwCAD's code): plotting, written from the plug-in's calls.
// Plotting to a file writes a PDF (PDFsharp) with one blank page per BeginPage, sized by the media name; nothing is drawn.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZwSoft.ZwCAD.PlottingServices
{
    public enum MatchingPolicy { MatchEnabled }
    public enum ProcessPlotState { NotPlotting }
    public enum PlotMessageIndex { DialogTitle, CancelJobButtonMessage, CancelSheetButtonMessage, SheetSetProgressCaption, SheetProgressCaption }

    public static class PlotFactory
    {
        /// <summary>
        /// Always NotPlotting in this stub, whereas ZwCAD reports whether a plot is running, so a
        /// caller's busy check never fires here.
        /// </summary>
        public static ProcessPlotState ProcessPlotState => ProcessPlotState.NotPlotting;
        public static PlotEngine CreatePublishEngine() => new PlotEngine();
    }

    public class PlotInfo
    {
        public ObjectId Layout { get; set; }
        public PlotSettings OverrideSettings { get; set; }
    }

    public class PlotInfoValidator
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; }
        public void Validate(PlotInfo info) { }
    }

    public class PlotPageInfo { }

    public class PlotEngine : IDisposable
    {
        PdfDocument pdf;
        string file;

        public void BeginPlot(PlotProgressDialog progress, object parameters) { }
        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            pdf = new PdfDocument();
            file = plotToFile ? fileName : null;
        }

        /// <summary>Adds a blank page of the media size, e.g. "ISO_expand_A3_(420x297_MM)" or "..._(420.00_x_297.00_MM)" (A4 portrait if none).</summary>
        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters)
        {
            var m = Regex.Match(plotInfo.OverrideSettings?.MediaName ?? "", @"([\d.]+)_?x_?([\d.]+)_MM", RegexOptions.IgnoreCase);
            var page = pdf.AddPage();
            page.Width = XUnit.FromMillimeter(m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 210);
            page.Height = XUnit.FromMillimeter(m.Success ? double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 297);
        }

        /// <summary>
        /// Graphics generation does nothing in this stub, so every page stays blank; ZwCAD draws
        /// the layout's content onto the sheet through the configured device.
        /// </summary>
        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters) { }
        public void EndDocument(object parameters)
        {
            if (file != null) using (var s = File.Create(file)) pdf.Save(s);
            pdf = null;
        }
        public void EndPlot(object parameters) { }
        public void Dispose() { }
    }

    public class PlotProgressDialog : IDisposable
    {
        public PlotProgressDialog(bool isPreview, int sheetCount, bool showCancelSheetButton) { }
        public void set_PlotMsgString(PlotMessageIndex index, string text) { }
        public int LowerPlotProgressRange { set { } }
        public int UpperPlotProgressRange { set { } }
        public int PlotProgressPos { set { } }
        public int LowerSheetProgressRange { set { } }
        public int UpperSheetProgressRange { set { } }
        public int SheetProgressPos { set { } }
        public bool IsVisible { set { } }
        public string StatusMsgString { set { } }
        public void OnBeginPlot() { }
        public void OnBeginSheet() { }
        public void OnEndSheet() { }
        public void OnEndPlot() { }
        public void Dispose() { }
    }
}
