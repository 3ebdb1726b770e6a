// Stand-in for the Spire.Pdf API calls used by src/CymeTia/PrintDwg.cs (namespace Spire.Pdf.Graphics:
// PdfMargins, PdfTemplate), over PDFsharp 6; not Spire's code. Only the members PrintDwg.cs calls.
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;

namespace Spire.Pdf.Graphics
{
    /// <summary>Page margins in points; drawing on a page is measured from its top-left margin corner.</summary>
    public class PdfMargins
    {
        internal readonly float Left, Top;

        public PdfMargins(float margin)
        {
            Left = margin;
            Top = margin;
        }
    }

    /// <summary>A loaded page's content, drawn through a PDFsharp XPdfForm.</summary>
    public class PdfTemplate
    {
        private readonly PdfPageBase source;

        internal PdfTemplate(PdfPageBase source)
        {
            this.source = source;
        }

        /// <summary>
        /// Draws the page's content, turned as the source page was shown, with its top-left corner
        /// at location (points, y down, from the target page's margin corner).
        /// </summary>
        public void Draw(PdfPageBase page, PointF location)
        {
            if (source.Owner == null || source.Owner.UprightBytes == null)
                return; // a page added to a document has no content of its own to draw
            XPdfForm form = XPdfForm.FromStream(new MemoryStream(source.Owner.UprightBytes));
            form.PageNumber = source.Number;
            double w = source.Page.MediaBox.Width, h = source.Page.MediaBox.Height;
            float left = page.Margins != null ? page.Margins.Left : 0f;
            float top = page.Margins != null ? page.Margins.Top : 0f;
            using (XGraphics gfx = XGraphics.FromPdfPage(page.Page))
            {
                gfx.TranslateTransform(left + location.X, top + location.Y);
                // Turn clockwise (y down) as a viewer shows /Rotate, keeping the result at the origin.
                switch (source.Rotate)
                {
                    case 90: gfx.TranslateTransform(h, 0); break;
                    case 180: gfx.TranslateTransform(w, h); break;
                    case 270: gfx.TranslateTransform(0, w); break;
                }
                gfx.RotateTransform(source.Rotate);
                gfx.DrawImage(form, 0, 0, w, h);
            }
        }
    }
}
