// The receipt printer library: the daily (Z), X or periodic report.
using System.Linq;
using DataModel;
using DldPos.EscPos.DataModel.Helpers;
using EscPos.Interfaces.Printer;

namespace EscPos.Reports
{
    public class TaxReport : Report
    {
        public TaxReport(IPrinter printer) : base(printer)
        {
        }

        public void Print(ZReport report)
        {
            Header(report.ShopInfo);
            if (report.ShopInfo == null)
            {
                Line("Kod PJ: ", report.BusinessUnitCode);
                Line("ENU: ", report.TcrCode);
            }
            Printer.NewLine();
            Title(report.Title);
            Line("Period: ", $"{report.FromDate:dd.MM.yyyy HH:mm} - {report.ReportDate:dd.MM.yyyy HH:mm}");
            Line("Operater: ", $"{report.OperaterCode} {report.OperaterName}".Trim());
            Printer.Separator();

            Amount("Ukupan promet", report.TotalSales);
            Amount("Promet bez PDV", report.TotalNetSales);
            Amount("PDV", report.Tax);

            if (report.TaxReport != null && report.TaxReport.Any())
            {
                Printer.Separator();
                foreach (var tax in report.TaxReport)
                {
                    Printer.AppendLine($"{tax.TaxName} {PrintFormat.Kolicina(tax.TaxRate)}%");
                    Amount("  Osnovica", tax.TaxBase);
                    Amount("  PDV", tax.TaxAmount);
                    Amount("  Ukupno", tax.Total);
                }
            }

            decimal gotovina = 0;
            if (report.Payments != null && report.Payments.Any())
            {
                Printer.Separator();
                foreach (var payment in report.Payments)
                {
                    Amount(payment.Payment, payment.Amount);
                    if (payment.Cash) gotovina += payment.Amount;
                }
                Amount("Gotovinsko", gotovina);
                Amount("Bezgotovinsko", report.Payments.Where(x => !x.Cash).Sum(x => x.Amount));
            }

            Printer.Separator();
            Count("Fiskalizovani", report.OrderCount, report.OrderTotal, report.OrderTax);
            Count("Korektivni", report.CorectiveCount, report.CorectiveTotal, report.CorectiveTax);
            Count("Offline", report.OffLineCount, report.OffLineTotal, report.OffLineTax);

            Printer.Separator();
            Amount("Depozit", report.Deposit);
            Amount("Podizanje", report.Withdraw);
            Printer.BoldMode(true);
            Amount("Gotovina u kasi", report.Deposit + gotovina - report.Withdraw);
            Printer.BoldMode(false);

            if (report.Closure > 0) Line("Zaključak br: ", report.Closure.ToString());
            Line("Štampano: ", System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            Printer.NewLines(3);
        }

        private void Count(string label, int? count, decimal? total, decimal? tax)
        {
            if (count == null && total == null) return;
            Printer.Columns2($"{label} ({count ?? 0})", PrintFormat.Iznos(total ?? 0));
            if (tax != null) Amount("  PDV", tax.Value);
        }
    }
}
