// Stands in for Syncfusion.Pdf.Graphics: colours, brushes, pens, fonts, text elements and page graphics over PDFsharp's XGraphics.
using System;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Syncfusion.Drawing;
using Sharp = PdfSharp.Pdf;

namespace Syncfusion.Pdf.Graphics
{
    public struct PdfColor
    {
        public PdfColor(byte red, byte green, byte blue) { R = red; G = green; B = blue; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        internal XColor ToX() => XColor.FromArgb(R, G, B);
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush ToX();
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color) { Color = color; }
        public PdfColor Color { get; set; }
        internal override XBrush ToX() => new XSolidBrush(Color.ToX());
    }

    public static class PdfBrushes
    {
        public static PdfBrush White => new PdfSolidBrush(new PdfColor(255, 255, 255));
        public static PdfBrush Black => new PdfSolidBrush(new PdfColor(0, 0, 0));
    }

    public class PdfPen
    {
        public PdfPen(PdfColor color) : this(color, 1f) { }
        public PdfPen(PdfColor color, float width) { Color = color; Width = width; }
        public PdfColor Color { get; set; }
        public float Width { get; set; }
        internal XPen ToX() => new XPen(Color.ToX(), Width);
    }

    public static class PdfPens
    {
        public static PdfPen White => new PdfPen(new PdfColor(255, 255, 255));
        public static PdfPen Black => new PdfPen(new PdfColor(0, 0, 0));
    }

    public enum PdfFontFamily { Helvetica, Courier, TimesRoman, Symbol, ZapfDingbats }

    [Flags]
    public enum PdfFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public abstract class PdfFont
    {
        static readonly XGraphics measure;

        static PdfFont()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        internal XFont Font { get; private protected set; }

        public float Size => (float)Font.Size;
        public float Height => (float)Font.GetHeight();

        public SizeF MeasureString(string text)
        {
            var size = measure.MeasureString(text ?? string.Empty, Font);
            return new SizeF((float)size.Width, Math.Max((float)size.Height, Height));
        }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size) : this(fontFamily, size, PdfFontStyle.Regular) { }

        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style)
        {
            FontFamily = fontFamily;
            // Symbol and ZapfDingbats fall back to Helvetica here, and every family is drawn from
            // a system TrueType font embedded in the file, while Syncfusion's standard fonts are
            // the PDF base fonts, which a viewer supplies without embedding.
            var family = fontFamily == PdfFontFamily.TimesRoman ? "Times" : fontFamily == PdfFontFamily.Courier ? "Courier" : "Helvetica";
            var x = (style.HasFlag(PdfFontStyle.Bold) ? XFontStyleEx.Bold : 0) | (style.HasFlag(PdfFontStyle.Italic) ? XFontStyleEx.Italic : 0)
                | (style.HasFlag(PdfFontStyle.Underline) ? XFontStyleEx.Underline : 0) | (style.HasFlag(PdfFontStyle.Strikeout) ? XFontStyleEx.Strikeout : 0);
            Font = new XFont(family, size, x);
        }

        public PdfFontFamily FontFamily { get; }
    }

    // The standard PDF families come from the system's DejaVu (or Liberation) fonts.
    class SystemFontResolver : IFontResolver
    {
        static readonly string[] Folders = { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts") };

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var family = familyName.StartsWith("Times", StringComparison.OrdinalIgnoreCase) ? "Serif"
                : familyName.StartsWith("Courier", StringComparison.OrdinalIgnoreCase) ? "Mono" : "Sans";
            var style = isBold && isItalic ? "BoldItalic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular";
            return new FontResolverInfo(family + "-" + style);
        }

        public byte[] GetFont(string faceName)
        {
            var parts = faceName.Split('-');
            var dejaVu = parts[0] == "Serif" ? "DejaVuSerif" : parts[0] == "Mono" ? "DejaVuSansMono" : "DejaVuSans";
            var liberation = parts[0] == "Serif" ? "LiberationSerif" : parts[0] == "Mono" ? "LiberationMono" : "LiberationSans";
            var oblique = parts[0] == "Serif" ? "Italic" : "Oblique";
            var dejaVuStyle = parts[1] == "Regular" ? "" : "-" + parts[1].Replace("Italic", oblique);
            var names = new[] { dejaVu + dejaVuStyle + ".ttf", liberation + "-" + parts[1] + ".ttf", dejaVu + ".ttf", liberation + "-Regular.ttf" };
            var files = Folders.Where(Directory.Exists).SelectMany(f => Directory.EnumerateFiles(f, "*.ttf", SearchOption.AllDirectories)).ToList();
            foreach (var name in names)
            {
                var file = files.FirstOrDefault(f => Path.GetFileName(f) == name);
                if (file != null)
                    return File.ReadAllBytes(file);
            }
            // A machine without DejaVu or Liberation fonts throws here when a standard font is
            // first needed, which Syncfusion's standard fonts do not require.
            throw new FileNotFoundException("No DejaVu or Liberation font for " + faceName + " under " + string.Join(", ", Folders));
        }
    }

    public enum PdfTextAlignment { Left, Center, Right, Justify }
    public enum PdfVerticalAlignment { Top, Middle, Bottom }

    public class PdfStringFormat
    {
        public PdfStringFormat() { }
        public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment) { Alignment = alignment; LineAlignment = lineAlignment; }
        public PdfTextAlignment Alignment { get; set; }
        public PdfVerticalAlignment LineAlignment { get; set; }
    }

    public enum PdfLayoutType { Paginate, OnePage }

    public class PdfLayoutFormat
    {
        public PdfLayoutType Layout { get; set; }
    }

    public class PdfLayoutResult
    {
        public PdfLayoutResult(PdfPage page, RectangleF bounds) { Page = page; Bounds = bounds; }
        public PdfPage Page { get; }
        public RectangleF Bounds { get; }
    }

    // A line of text drawn at a point of a page.
    public class PdfTextElement
    {
        public PdfTextElement(string text, PdfFont font) { Text = text; Font = font; }
        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; }

        /// <summary>
        /// The text is drawn as one line from the point and is neither wrapped at the page edge nor
        /// carried on to a new page, unlike Syncfusion's PdfTextElement, which lays the text out
        /// across the page width.
        /// </summary>
        public PdfLayoutResult Draw(PdfPage page, PointF location)
        {
            var size = Font.MeasureString(Text);
            page.Graphics.DrawString(Text, Font, Brush ?? PdfBrushes.Black, location);
            return new PdfLayoutResult(page, new RectangleF(location, size));
        }
    }

    // Draws in page points inside the margins; (0, 0) is the top left corner of the client area.
    public class PdfGraphics
    {
        readonly XGraphics graphics;

        internal PdfGraphics(Sharp.PdfPage page, PdfMargins margins)
        {
            graphics = XGraphics.FromPdfPage(page);
            graphics.TranslateTransform(margins.Left, margins.Top);
            ClientSize = new SizeF((float)page.Width.Point - margins.Left - margins.Right, (float)page.Height.Point - margins.Top - margins.Bottom);
            graphics.IntersectClip(new XRect(0, 0, ClientSize.Width, ClientSize.Height));
        }

        public SizeF ClientSize { get; }

        public void DrawRectangle(PdfBrush brush, RectangleF rectangle) =>
            graphics.DrawRectangle(brush.ToX(), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

        public void DrawRectangle(PdfPen pen, RectangleF rectangle) =>
            graphics.DrawRectangle(pen.ToX(), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

        public void DrawLine(PdfPen pen, PointF point1, PointF point2) =>
            graphics.DrawLine(pen.ToX(), point1.X, point1.Y, point2.X, point2.Y);

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point) =>
            graphics.DrawString(s ?? string.Empty, font.Font, brush.ToX(), point.X, point.Y, XStringFormats.TopLeft);

        public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layout, PdfStringFormat format)
        {
            // Justify falls back to left alignment here, since only Right and Center are mapped,
            // while Syncfusion justifies the text.
            var x = new XStringFormat
            {
                Alignment = format?.Alignment == PdfTextAlignment.Right ? XStringAlignment.Far : format?.Alignment == PdfTextAlignment.Center ? XStringAlignment.Center : XStringAlignment.Near,
                LineAlignment = format?.LineAlignment == PdfVerticalAlignment.Middle ? XLineAlignment.Center : format?.LineAlignment == PdfVerticalAlignment.Bottom ? XLineAlignment.Far : XLineAlignment.Near,
            };
            graphics.DrawString(s ?? string.Empty, font.Font, brush.ToX(), new XRect(layout.X, layout.Y, layout.Width, layout.Height), x);
        }

        bool ended;

        internal void End()
        {
            if (!ended)
                graphics.Dispose();
            ended = true;
        }
    }
}
