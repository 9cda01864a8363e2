using System.Threading.Tasks;
using DataModel;

namespace MiniPOS.Interfaces
{
    /// <summary>
    /// Serial (USB) receipt printer, named "path:speed". Greska holds the last error.
    /// </summary>
    public interface IPrinterSerialPort : IPrinterAbstract
    {
        string Greska { get; set; }
        Task<bool> Deposit(string serialPortName, DepositDto depositDto);
        Task<bool> Print(string serialPortName, BillInfo billInfo);
        Task<bool> PrintZReport(string serialPortName, ZReport zReport);
    }
}
