// Stand-in for the Spire.Pdf API calls used by src/CymeTia/PrintDwg.cs (namespace Spire.Pdf: PdfDocument,
// PdfPageCollection, PdfPageBase), over PDFsharp 6; not Spire's code. Only the members PrintDwg.cs calls.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using Spire.Pdf.Graphics;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;
using SharpReader = PdfSharp.Pdf.IO.PdfReader;
using SharpOpenMode = PdfSharp.Pdf.IO.PdfDocumentOpenMode;

namespace Spire.Pdf
{
    /// <summary>A PDF document: a new empty one, or one loaded from a file.</summary>
    public class PdfDocument
    {
        internal SharpDocument Document = new SharpDocument();

        /// <summary>Upright copy of the loaded file (no /Rotate), the source of page templates.</summary>
        internal byte[] UprightBytes;

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }

        /// <summary>
        /// Loads the file's pages, replacing this document's. Each page's /Rotate is recorded, and
        /// taken off in a second, upright copy of the file, from which CreateTemplate draws.
        /// </summary>
        public void LoadFromFile(string filename)
        {
            byte[] bytes = File.ReadAllBytes(filename);
            Document = SharpReader.Open(new MemoryStream(bytes), SharpOpenMode.Modify);
            SharpDocument upright = SharpReader.Open(new MemoryStream(bytes), SharpOpenMode.Modify);
            Pages.Clear();
            for (int i = 0; i < Document.PageCount; i++)
            {
                SharpPage page = Document.Pages[i];
                int rotate = ((page.Elements.GetInteger("/Rotate") % 360) + 360) % 360;
                Pages.AddLoaded(new PdfPageBase(page, rotate, i + 1));
                upright.Pages[i].Elements.Remove("/Rotate");
            }
            using (MemoryStream stream = new MemoryStream())
            {
                upright.Save(stream, false);
                UprightBytes = stream.ToArray();
            }
        }

        public void SaveToFile(string filename)
        {
            Document.Save(filename);
        }

        /// <summary>The file was read whole at LoadFromFile, so nothing is left to release.</summary>
        public void Close()
        {
        }
    }

    /// <summary>The pages of a PdfDocument, 0-based.</summary>
    public class PdfPageCollection
    {
        private readonly PdfDocument owner;
        private readonly List<PdfPageBase> pages = new List<PdfPageBase>();

        internal PdfPageCollection(PdfDocument owner)
        {
            this.owner = owner;
        }

        public PdfPageBase this[int index]
        {
            get { return pages[index]; }
        }

        /// <summary>Appends a blank page of the given size in points.</summary>
        public PdfPageBase Add(SizeF size, PdfMargins margins)
        {
            SharpPage page = owner.Document.AddPage();
            page.Width = XUnit.FromPoint(size.Width);
            page.Height = XUnit.FromPoint(size.Height);
            PdfPageBase added = new PdfPageBase(page, 0, 0) { Margins = margins };
            pages.Add(added);
            return added;
        }

        internal int Count
        {
            get { return pages.Count; }
        }

        internal void Clear()
        {
            pages.Clear();
        }

        internal void AddLoaded(PdfPageBase page)
        {
            page.Owner = owner;
            pages.Add(page);
        }
    }

    /// <summary>One page of a PdfDocument.</summary>
    public class PdfPageBase
    {
        internal readonly SharpPage Page;
        /// <summary>/Rotate of a loaded page (0, 90, 180 or 270); its content is upright in Owner.UprightBytes.</summary>
        internal readonly int Rotate;
        /// <summary>1-based page number in the loaded file, 0 for an added page.</summary>
        internal readonly int Number;
        internal PdfDocument Owner;
        internal PdfMargins Margins;

        internal PdfPageBase(SharpPage page, int rotate, int number)
        {
            Page = page;
            Rotate = rotate;
            Number = number;
        }

        /// <summary>The size in points as the page is shown, i.e. width and height swapped by a /Rotate of 90 or 270.</summary>
        public SizeF Size
        {
            get
            {
                float w = (float)Page.MediaBox.Width, h = (float)Page.MediaBox.Height;
                return Rotate % 180 == 0 ? new SizeF(w, h) : new SizeF(h, w);
            }
        }

        /// <summary>The page's content, as shown, ready to be drawn on another page.</summary>
        public PdfTemplate CreateTemplate()
        {
            return new PdfTemplate(this);
        }
    }
}
