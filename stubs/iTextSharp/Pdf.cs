// Stand-in for the iTextSharp 5 API calls used by src/CymeTia/PrintDwg.cs (namespace iTextSharp.text.pdf:
// PdfReader, PdfStamper, PdfContentByte, PdfDictionary, PdfName, PdfNumber), over PDFsharp 6; not
// iTextSharp's code. Only the members PrintDwg.cs calls.
using System.IO;
using PdfSharp.Drawing;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpDictionary = PdfSharp.Pdf.PdfDictionary;
using SharpPage = PdfSharp.Pdf.PdfPage;
using SharpInteger = PdfSharp.Pdf.PdfInteger;
using SharpReal = PdfSharp.Pdf.PdfReal;
using SharpReference = PdfSharp.Pdf.Advanced.PdfReference;
using SharpReader = PdfSharp.Pdf.IO.PdfReader;
using SharpOpenMode = PdfSharp.Pdf.IO.PdfDocumentOpenMode;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// Reads a whole PDF file into memory (so a stamper may write back to the same path) and opens
    /// it with PDFsharp for changing. Page numbers are 1-based.
    /// </summary>
    public class PdfReader
    {
        internal readonly SharpDocument Document;

        public PdfReader(string filename)
        {
            byte[] bytes = File.ReadAllBytes(filename);
            Document = SharpReader.Open(new MemoryStream(bytes), SharpOpenMode.Modify);
        }

        public int NumberOfPages
        {
            get { return Document.PageCount; }
        }

        /// <summary>The page's own dictionary: changes made through it go to the stamped output.</summary>
        public PdfDictionary GetPageN(int pageNum)
        {
            return new PdfDictionary(Page(pageNum));
        }

        /// <summary>The media box size, not turned by /Rotate.</summary>
        public Rectangle GetPageSize(int index)
        {
            var box = Page(index).MediaBox;
            return new Rectangle((float)box.Width, (float)box.Height);
        }

        /// <summary>The file was read whole at construction, so nothing is left to release.</summary>
        public void Close()
        {
        }

        internal SharpPage Page(int pageNum)
        {
            return Document.Pages[pageNum - 1];
        }
    }

    /// <summary>Writes the reader's document, with its changes, to a stream on Close.</summary>
    public class PdfStamper
    {
        private readonly PdfReader reader;
        private readonly Stream os;

        public PdfStamper(PdfReader reader, Stream os)
        {
            this.reader = reader;
            this.os = os;
        }

        /// <summary>Drawing surface placed under the existing content of the page.</summary>
        public PdfContentByte GetUnderContent(int pageNum)
        {
            return new PdfContentByte(reader.Page(pageNum));
        }

        /// <summary>Saves the document and closes the output stream.</summary>
        public void Close()
        {
            reader.Document.Save(os, true);
        }
    }

    /// <summary>Content drawn under a page's existing content.</summary>
    public class PdfContentByte
    {
        private readonly SharpPage page;

        internal PdfContentByte(SharpPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Draws the image at its absolute position (lower-left corner, PDF user space, y up),
        /// at its size in points, before the page's own content. /Rotate is not looked at: the
        /// image turns with the page.
        /// </summary>
        public void AddImage(Image image)
        {
            using (XGraphics gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Prepend))
            {
                // XGraphics measures y downwards from the top of the media box.
                double top = gfx.PageSize.Height - image.AbsoluteY - image.Height;
                gfx.DrawImage(image.ToXImage(), image.AbsoluteX, top, image.Width, image.Height);
            }
        }
    }

    /// <summary>A key of a PDF dictionary; PrintDwg.cs only uses ROTATE.</summary>
    public class PdfName
    {
        public static readonly PdfName ROTATE = new PdfName("/Rotate");

        internal readonly string Key;

        private PdfName(string key)
        {
            Key = key;
        }
    }

    /// <summary>A PDF number value.</summary>
    public class PdfNumber
    {
        private readonly double value;

        public PdfNumber(int value)
        {
            this.value = value;
        }

        internal PdfNumber(double value)
        {
            this.value = value;
        }

        public int IntValue
        {
            get { return (int)value; }
        }
    }

    /// <summary>A view on a PDFsharp dictionary (a page, for PrintDwg.cs).</summary>
    public class PdfDictionary
    {
        private readonly SharpDictionary dict;

        internal PdfDictionary(SharpDictionary dict)
        {
            this.dict = dict;
        }

        /// <summary>The number stored under key, or null if there is none.</summary>
        public PdfNumber GetAsNumber(PdfName key)
        {
            var item = dict.Elements[key.Key];
            if (item is SharpReference reference)
                item = reference.Value;
            if (item is SharpInteger integer)
                return new PdfNumber(integer.Value);
            if (item is SharpReal real)
                return new PdfNumber(real.Value);
            return null;
        }

        public void Put(PdfName key, PdfNumber value)
        {
            dict.Elements.SetInteger(key.Key, value.IntValue);
        }
    }
}
