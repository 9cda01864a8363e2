// Stands in for Syncfusion.Pdf's document, page settings and pages, written through PDFsharp.
using System.Collections.Generic;
using System.IO;
using Syncfusion.Pdf.Graphics;
using Sharp = PdfSharp.Pdf;

namespace Syncfusion.Pdf
{
    public enum PdfPageOrientation { Portrait, Landscape }

    public class PdfMargins
    {
        public float Left { get; set; } = 40;
        public float Top { get; set; } = 40;
        public float Right { get; set; } = 40;
        public float Bottom { get; set; } = 40;
        public float All { set { Left = Top = Right = Bottom = value; } }
    }

    public class PdfPageSettings
    {
        public PdfPageOrientation Orientation { get; set; }
        public PdfMargins Margins { get; set; } = new PdfMargins();
    }

    public class PdfPage
    {
        internal PdfPage(PdfDocument document)
        {
            Document = document;
            var settings = document.PageSettings;
            var page = document.Inner.AddPage();
            // Every page is A4 in this stub, since it has no page size setting, whereas
            // Syncfusion's PdfPageSettings also carries a Size that sets the page dimensions.
            page.Size = PdfSharp.PageSize.A4;
            page.Orientation = settings.Orientation == PdfPageOrientation.Landscape ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;
            Graphics = new PdfGraphics(page, settings.Margins);
        }

        public PdfDocument Document { get; }
        public PdfGraphics Graphics { get; }
    }

    public class PdfPageCollection
    {
        readonly PdfDocument document;
        readonly List<PdfPage> pages = new List<PdfPage>();

        internal PdfPageCollection(PdfDocument document) { this.document = document; }

        public int Count => pages.Count;
        public PdfPage this[int index] => pages[index];

        public PdfPage Add()
        {
            var page = new PdfPage(document);
            pages.Add(page);
            return page;
        }

        internal void EndDrawing() => pages.ForEach(p => p.Graphics.End());
    }

    public class PdfDocument
    {
        internal readonly Sharp.PdfDocument Inner = new Sharp.PdfDocument();

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; set; } = new PdfPageSettings();
        public PdfPageCollection Pages { get; }

        // Writes the PDF and leaves the stream open at its start.
        public void Save(Stream stream)
        {
            Pages.EndDrawing();
            Inner.Save(stream, false);
            if (stream.CanSeek)
                stream.Position = 0;
        }

        public void Close(bool completely)
        {
            Pages.EndDrawing();
            Inner.Dispose();
        }
    }
}
