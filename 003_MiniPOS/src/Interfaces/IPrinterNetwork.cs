using System.Threading.Tasks;
using DataModel;

namespace MiniPOS.Interfaces
{
    /// <summary>
    /// Network (LAN) receipt printer, addressed by IP address and port. Greska holds the last error.
    /// </summary>
    public interface IPrinterNetwork : IPrinterAbstract
    {
        string Greska { get; set; }
        Task<bool> Print(string ipAddress, string port, BillInfo billInfo);
        Task<bool> PrintZReport(string ipAddress, string port, ZReport zReport);
    }
}
