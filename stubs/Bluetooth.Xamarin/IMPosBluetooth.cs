// Stands in for the Bluetooth receipt printer library: what the app asks of the Bluetooth adapter.
using System.Threading.Tasks;
using DataModel;

namespace Bluetooth.Xamarin.Abstractions
{
    public interface IMPosBluetooth
    {
        bool IsBluetoothTurnOn { get; }
        bool Enable();
        void Init(PrinterSettings printerSettings);
        Task<bool> Print(string deviceName, BillInfo billInfo);
        Task<bool> PrintZReport(string deviceName, ZReport zReport);
    }
}
