// Stands in for Syncfusion.Pdf.Grid: a table filled from a data source, with a header row and cell styles, drawn over pages.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Grid
{
    public class PdfBorders
    {
        public PdfPen Left { get; set; }
        public PdfPen Top { get; set; }
        public PdfPen Right { get; set; }
        public PdfPen Bottom { get; set; }
        public PdfPen All { set { Left = Top = Right = Bottom = value; } }
    }

    public class PdfGridCellStyle
    {
        public PdfBorders Borders { get; set; } = new PdfBorders();
        public PdfBrush BackgroundBrush { get; set; }
        public PdfBrush TextBrush { get; set; }
        public PdfFont Font { get; set; }
    }

    public class PdfGridCell
    {
        public object Value { get; set; }
        public PdfStringFormat StringFormat { get; set; }
        public PdfGridCellStyle Style { get; set; } = new PdfGridCellStyle { Borders = { All = PdfPens.Black } };
    }

    public class PdfGridCellCollection : IEnumerable<PdfGridCell>
    {
        readonly List<PdfGridCell> cells;
        internal PdfGridCellCollection(IEnumerable<object> values) { cells = values.Select(v => new PdfGridCell { Value = v }).ToList(); }
        public int Count => cells.Count;
        public PdfGridCell this[int index] => cells[index];
        public IEnumerator<PdfGridCell> GetEnumerator() => cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => cells.GetEnumerator();
    }

    public class PdfGridRow
    {
        internal PdfGridRow(IEnumerable<object> values) { Cells = new PdfGridCellCollection(values); }
        public PdfGridCellCollection Cells { get; }

        public void ApplyStyle(PdfGridCellStyle cellStyle)
        {
            foreach (var cell in Cells)
                cell.Style = cellStyle;
        }
    }

    public class PdfGridRowCollection : IEnumerable<PdfGridRow>
    {
        readonly List<PdfGridRow> rows = new List<PdfGridRow>();
        public int Count => rows.Count;
        public PdfGridRow this[int index] => rows[index];
        internal void Set(IEnumerable<PdfGridRow> items) { rows.Clear(); rows.AddRange(items); }
        public IEnumerator<PdfGridRow> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => rows.GetEnumerator();
    }

    public class PdfGridLayoutFormat : PdfLayoutFormat { }

    public class PdfGridLayoutResult : PdfLayoutResult
    {
        public PdfGridLayoutResult(PdfPage page, RectangleF bounds) : base(page, bounds) { }
    }

    // Columns are the public properties of the data source's items, headed by their names.
    public class PdfGrid
    {
        const float CellPadding = 3;
        object dataSource;

        public PdfGridRowCollection Headers { get; } = new PdfGridRowCollection();
        public PdfGridRowCollection Rows { get; } = new PdfGridRowCollection();

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                var items = (value as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                var type = value?.GetType().GetInterfaces().Concat(new[] { value.GetType() })
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0]
                    ?? items.FirstOrDefault()?.GetType();
                var columns = type?.GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList() ?? new List<System.Reflection.PropertyInfo>();
                Headers.Set(new[] { new PdfGridRow(columns.Select(c => (object)c.Name)) });
                Rows.Set(items.Select(i => new PdfGridRow(columns.Select(c => c.GetValue(i)))));
            }
        }

        public PdfGridLayoutResult Draw(PdfPage page, RectangleF bounds, PdfGridLayoutFormat format)
        {
            var columns = Headers.Count > 0 ? Headers[0].Cells.Count : 0;
            var width = columns == 0 ? 0 : bounds.Width / columns;
            var defaultFont = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            float y = bounds.Y, limit = bounds.Bottom;
            foreach (var row in Headers.Concat(Rows))
            {
                // A row is one text line high, taken from its largest font, and cell text is not
                // wrapped, so longer values run past the cell edge, unlike Syncfusion's grid,
                // which grows a row to fit wrapped cell text.
                var height = row.Cells.Max(c => (c.Style.Font ?? defaultFont).Height) + 2 * CellPadding;
                if (y + height > limit && y > bounds.Y)
                {
                    if (format?.Layout == PdfLayoutType.OnePage)
                        break;
                    page = page.Document.Pages.Add();
                    y = 0;
                    limit = page.Graphics.ClientSize.Height;
                }
                for (int c = 0; c < row.Cells.Count; c++)
                    DrawCell(page.Graphics, row.Cells[c], new RectangleF(bounds.X + c * width, y, width, height), defaultFont);
                y += height;
            }
            return new PdfGridLayoutResult(page, new RectangleF(bounds.X, bounds.Y, bounds.Width, y - bounds.Y));
        }

        static void DrawCell(PdfGraphics graphics, PdfGridCell cell, RectangleF r, PdfFont defaultFont)
        {
            var style = cell.Style;
            if (style.BackgroundBrush != null)
                graphics.DrawRectangle(style.BackgroundBrush, r);
            var text = new RectangleF(r.X + CellPadding, r.Y + CellPadding, r.Width - 2 * CellPadding, r.Height - 2 * CellPadding);
            graphics.DrawString(cell.Value?.ToString(), style.Font ?? defaultFont, style.TextBrush ?? PdfBrushes.Black, text, cell.StringFormat);
            var b = style.Borders;
            if (b.Left != null) graphics.DrawLine(b.Left, new PointF(r.Left, r.Top), new PointF(r.Left, r.Bottom));
            if (b.Top != null) graphics.DrawLine(b.Top, new PointF(r.Left, r.Top), new PointF(r.Right, r.Top));
            if (b.Right != null) graphics.DrawLine(b.Right, new PointF(r.Right, r.Top), new PointF(r.Right, r.Bottom));
            if (b.Bottom != null) graphics.DrawLine(b.Bottom, new PointF(r.Left, r.Bottom), new PointF(r.Right, r.Bottom));
        }
    }
}
