// The receipt printer library: the print data that only the printers use, the deposit slip.
using System;
using System.Threading.Tasks;

namespace DataModel
{
    /// <summary>
    /// Cash deposit or withdrawal slip; Operation is a CashDepositOperationType value.
    /// </summary>
    public class DepositDto
    {
        public decimal Amount { get; set; }
        public string Fcdc { get; set; }
        public DateTime ChangeDateTime { get; set; }
        public string OperaterCode { get; set; }
        public string OperaterName { get; set; }
        public int Operation { get; set; }
        public string Pib { get; set; }
        public string TCRCode { get; set; }
        public ShopInfo ShopInfo { get; set; }
    }

    /// <summary>
    /// What every printer (network, serial, Bluetooth) can do for a deposit slip.
    /// </summary>
    public interface IPrinterAbstract
    {
        void Init(PrinterSettings printerSettings);
        Task<bool> Deposit(DepositDto depositDto);
    }
}
