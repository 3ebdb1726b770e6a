// Stand-in for the iTextSharp 5 API calls used by src/CymeTia/PrintDwg.cs (namespace iTextSharp.text:
// BaseColor, Rectangle, Image), over PDFsharp 6; not iTextSharp's code. Only the members PrintDwg.cs calls.
using System.IO;
using PdfSharp.Drawing;
using DrawingImage = System.Drawing.Image;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingColor = System.Drawing.Color;
using DrawingImageFormat = System.Drawing.Imaging.ImageFormat;

namespace iTextSharp.text
{
    /// <summary>An RGB colour; PrintDwg.cs only uses WHITE.</summary>
    public class BaseColor
    {
        public static readonly BaseColor WHITE = new BaseColor(255, 255, 255);

        internal readonly int R, G, B;

        private BaseColor(int r, int g, int b)
        {
            R = r; G = g; B = b;
        }
    }

    /// <summary>A page box in PDF points, as returned by PdfReader.GetPageSize.</summary>
    public class Rectangle
    {
        internal Rectangle(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    /// <summary>
    /// An image to stamp on a page. It keeps the picture as PNG bytes; its size in points is its
    /// size in pixels, and its position is the lower-left corner in PDF user space.
    /// </summary>
    public class Image
    {
        private readonly byte[] png;
        private XImage ximage;

        private Image(byte[] png, float width, float height)
        {
            this.png = png;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Copies the picture to PNG. Pixels of the given colour (if not null) become transparent,
        /// so only the rest covers the page.
        /// </summary>
        public static Image GetInstance(DrawingImage image, BaseColor color)
        {
            using (DrawingBitmap bmp = new DrawingBitmap(image))
            using (MemoryStream ms = new MemoryStream())
            {
                if (color != null)
                    bmp.MakeTransparent(DrawingColor.FromArgb(color.R, color.G, color.B));
                bmp.Save(ms, DrawingImageFormat.Png);
                return new Image(ms.ToArray(), image.Width, image.Height);
            }
        }

        public float Width { get; }
        public float Height { get; }

        /// <summary>Kept but not drawn: it does not change how the image looks on the page.</summary>
        public float GrayFill { get; set; }

        internal float AbsoluteX { get; private set; }
        internal float AbsoluteY { get; private set; }

        public void SetAbsolutePosition(float absoluteX, float absoluteY)
        {
            AbsoluteX = absoluteX;
            AbsoluteY = absoluteY;
        }

        /// <summary>One XImage per Image, so an Image stamped on many pages is stored once.</summary>
        internal XImage ToXImage()
        {
            if (ximage == null)
                ximage = XImage.FromStream(new MemoryStream(png));
            return ximage;
        }
    }
}
