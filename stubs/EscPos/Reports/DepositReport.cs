// The receipt printer library: the slip of a cash deposit or withdrawal.
using DataModel;
using DataModel.Enums;
using EscPos.Interfaces.Printer;

namespace EscPos.Reports
{
    public class DepositReport : Report
    {
        public DepositReport(IPrinter printer) : base(printer)
        {
        }

        public void Print(DepositDto deposit)
        {
            Header(deposit.ShopInfo);
            Printer.NewLine();
            Title(deposit.Operation == (int)CashDepositOperationType.WITHDRAW ? "PODIZANJE GOTOVINE" : "DEPOZIT");
            Printer.BoldMode(true);
            Amount("Iznos", deposit.Amount);
            Printer.BoldMode(false);
            Line("Datum: ", deposit.ChangeDateTime.ToString("dd.MM.yyyy HH:mm:ss"));
            Line("PIB: ", deposit.Pib);
            Line("ENU: ", deposit.TCRCode);
            Line("Operater: ", $"{deposit.OperaterCode} {deposit.OperaterName}".Trim());
            Line("FCDC: ", deposit.Fcdc);
            Printer.NewLines(3);
        }
    }
}
