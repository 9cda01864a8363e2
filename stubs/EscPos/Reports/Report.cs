// The receipt printer library: what every report prints first, the shop's header.
using DataModel;
using DldPos.EscPos.DataModel.Helpers;
using EscPos.Interfaces.Printer;

namespace EscPos.Reports
{
    /// <summary>
    /// A report only writes to the printer's buffer; the caller sends and cuts.
    /// </summary>
    public abstract class Report
    {
        protected readonly IPrinter Printer;

        protected Report(IPrinter printer)
        {
            Printer = printer;
        }

        protected void Header(ShopInfo shop)
        {
            if (shop == null) return;
            Printer.AlignCenter();
            Printer.BoldMode(true);
            Line(shop.CompanyName);
            Printer.BoldMode(false);
            Line(Spoji(shop.CompanyAddress, shop.CompanyTown));
            Line("PIB: ", shop.TaxNumber);
            Line(shop.ShopName);
            Line(shop.ShopAddress);
            Line("Tel: ", shop.PhoneNumber);
            Line("Kod PJ: ", shop.BusinessUnitCode);
            Line("ENU: ", shop.TcrCode);
            Printer.AlignLeft();
        }

        /// <summary>
        /// A line only when it has a value.
        /// </summary>
        protected void Line(string text)
        {
            if (!string.IsNullOrWhiteSpace(text)) Printer.AppendLine(text);
        }

        protected void Line(string label, string value)
        {
            if (!string.IsNullOrWhiteSpace(value)) Printer.AppendLine(label + value);
        }

        protected void Amount(string label, decimal amount)
        {
            Printer.Columns2(label, PrintFormat.Iznos(amount));
        }

        protected void Title(string title)
        {
            if (string.IsNullOrWhiteSpace(title)) return;
            Printer.AlignCenter();
            Printer.BoldMode(true);
            Printer.AppendLine(title);
            Printer.BoldMode(false);
            Printer.AlignLeft();
        }

        protected static string Spoji(string a, string b)
        {
            if (string.IsNullOrWhiteSpace(a)) return b;
            if (string.IsNullOrWhiteSpace(b)) return a;
            return a + ", " + b;
        }
    }
}
