// Stands in for the Bluetooth receipt printer library: the paired printer is a file named after the device
// in the app's data folder, which receives the same ESC/POS bytes.
using System;
using System.IO;
using System.Threading.Tasks;
using Bluetooth.Xamarin.Abstractions;
using DataModel;
using DataModel.Enums;
using EscPos;
using EscPos.Reports;
using Xamarin.Forms;

namespace Bluetooth.Xamarin.Droid
{
    public class AndroidBluetooth : IMPosBluetooth, IPrinterAbstract
    {
        private PrinterSettings _printerSettings;

        public bool IsBluetoothTurnOn { get; private set; }

        public string Greska { get; set; }

        public bool Enable()
        {
            if (!IsBluetoothTurnOn)
            {
                IsBluetoothTurnOn = true;
                MessagingCenter.Send<object, string>(this, "Screen.Toast", "Bluetooth je uključen");
            }
            return IsBluetoothTurnOn;
        }

        public void Init(PrinterSettings printerSettings)
        {
            _printerSettings = printerSettings;
        }

        public Task<bool> Print(string deviceName, BillInfo billInfo)
        {
            return Job(deviceName, billInfo.PrinterSettings ?? _printerSettings, p => new FiscalBlockReport(p).Print(billInfo));
        }

        public Task<bool> PrintZReport(string deviceName, ZReport zReport)
        {
            return Job(deviceName, zReport.PrinterSettings ?? _printerSettings, p => new EscPos.Reports.TaxReport(p).Print(zReport));
        }

        public Task<bool> Deposit(DepositDto depositDto)
        {
            return Job(_printerSettings?.DefaultDevice, _printerSettings, p => new DepositReport(p).Print(depositDto));
        }

        private Task<bool> Job(string deviceName, PrinterSettings settings, Action<Printer> report)
        {
            if (!IsBluetoothTurnOn)
            {
                Greska = "Bluetooth nije uključen";
                return Task.FromResult(false);
            }
            try
            {
                Printer.IsBlueTooth = true;
                Printer.SirinaPapira = settings?.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;
                var printer = new DevicePrinter(deviceName);
                printer.InitializePrint();
                report(printer);
                printer.FullPaperCut();
                printer.PrintDocument();
                MessagingCenter.Send<object, string>(this, "Screen.Toast", $"Bluetooth: štampano na {deviceName}");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Greska = ex.Message;
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// The device's stand-in: each job is appended to the file named after the device.
        /// </summary>
        private class DevicePrinter : Printer
        {
            private readonly string _path;
            private byte[] _init = new byte[0];

            public DevicePrinter(string deviceName) : base(deviceName, "windows-1250")
            {
                if (string.IsNullOrWhiteSpace(deviceName))
                    throw new ArgumentException("Nije izabran štampač", nameof(deviceName));
                var name = string.Join("_", deviceName.Split(Path.GetInvalidFileNameChars()));
                _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);
            }

            public override void InitializePrint()
            {
                _init = GetInititializeCommand();
            }

            public override void PrintDocument()
            {
                using (var device = new FileStream(_path, FileMode.Append))
                {
                    device.Write(_init, 0, _init.Length);
                    var buffer = GetBuffer();
                    device.Write(buffer, 0, buffer.Length);
                }
                Clear();
            }
        }
    }
}
