/*
 * Edits a single PrinterSettings object in place: each bound property reads and writes one of its
 * fields. The two picker indexes are cast straight to ConnectionType and PaperSize.
 * InitializeAsync replaces that object with the one read from the stored printer setting's JSON
 * and raises a change for every property at once. SaveCommand hands the whole object to the
 * settings service and confirms with an alert. Nothing in this class stores edits before Save.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DataModel;
using DataModel.Enums;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// The receipt printer's settings: how it is reached (Bluetooth device, network address, serial
    /// port), the paper, the print options and the texts above and below the receipt. Stored as
    /// JSON in the printer setting row.
    /// </summary>
    public class ReceiptPrinterViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Starts as a new PrinterSettings, so the bindings have an object before loading, or when
        /// no setting is stored.
        /// </summary>
        private PrinterSettings _printerSettings = new PrinterSettings();

        public ReceiptPrinterViewModel(ISettingsService settingsService) : base()
        {
            _settingsService = settingsService;
            PageTitle = "Štampač";
        }

        // Listed in the order of the ConnectionType values: Bluetooth 0, Network 1, SerialPort 2.
        public List<string> ConnectionTypes { get; } = new List<string> { "Bluetooth", "Mreža (IP adresa)", "Serijski / USB port" };

        /// <summary>
        /// The index of each entry is cast to PaperSize, so this order must follow that enum's
        /// values.
        /// </summary>
        public List<string> PaperSizes { get; } = new List<string> { "576 tačaka (V1)", "832 tačke (V2)" };

        public int SelectedConnectionType
        {
            get => (int)_printerSettings.ConnectionType;
            set
            {
                _printerSettings.ConnectionType = (ConnectionType)value;
                RaisePropertyChanged(() => SelectedConnectionType);
                // IsNetwork and IsDevice are derived from the connection type, so they are raised
                // with it.
                RaisePropertyChanged(() => IsNetwork);
                RaisePropertyChanged(() => IsDevice);
            }
        }

        public bool IsNetwork => _printerSettings.ConnectionType == ConnectionType.Network;

        /// <summary>
        /// Bluetooth and serial connections both use DefaultDevice rather than the address and port
        /// fields.
        /// </summary>
        public bool IsDevice => !IsNetwork;

        public string IpAddress
        {
            get => _printerSettings.IpAddress;
            set { _printerSettings.IpAddress = value; RaisePropertyChanged(() => IpAddress); }
        }

        public string Port
        {
            get => _printerSettings.Port;
            set { _printerSettings.Port = value; RaisePropertyChanged(() => Port); }
        }

        /// <summary>
        /// The Bluetooth device's name, or the serial port as "path:speed".
        /// </summary>
        public string DefaultDevice
        {
            get => _printerSettings.DefaultDevice;
            set { _printerSettings.DefaultDevice = value; RaisePropertyChanged(() => DefaultDevice); }
        }

        public int SelectedPaperSize
        {
            get => (int)_printerSettings.PaperSize;
            set { _printerSettings.PaperSize = (PaperSize)value; RaisePropertyChanged(() => SelectedPaperSize); }
        }

        public bool IsEnableAutoCutPaper
        {
            get => _printerSettings.IsEnableAutoCutPaper;
            set { _printerSettings.IsEnableAutoCutPaper = value; RaisePropertyChanged(() => IsEnableAutoCutPaper); }
        }

        public bool IsEnablePrintCopy
        {
            get => _printerSettings.IsEnablePrintCopy;
            set { _printerSettings.IsEnablePrintCopy = value; RaisePropertyChanged(() => IsEnablePrintCopy); }
        }

        public bool IsEnableConfirmBeforePrint
        {
            get => _printerSettings.IsEnableConfirmBeforePrint;
            set { _printerSettings.IsEnableConfirmBeforePrint = value; RaisePropertyChanged(() => IsEnableConfirmBeforePrint); }
        }

        public string SaleOrderHeader
        {
            get => _printerSettings.SaleOrderHeader;
            set { _printerSettings.SaleOrderHeader = value; RaisePropertyChanged(() => SaleOrderHeader); }
        }

        public string SaleOrderFooter
        {
            get => _printerSettings.SaleOrderFooter;
            set { _printerSettings.SaleOrderFooter = value; RaisePropertyChanged(() => SaleOrderFooter); }
        }

        public string PurchaseOrderHeader
        {
            get => _printerSettings.PurchaseOrderHeader;
            set { _printerSettings.PurchaseOrderHeader = value; RaisePropertyChanged(() => PurchaseOrderHeader); }
        }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());

        public override async Task InitializeAsync(object navigationData)
        {
            var setting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.PrinterSetting);
            if (setting != null)
            {
                // The whole object is swapped, so any edits made before loading are replaced.
                _printerSettings = JsonConvert.DeserializeObject<PrinterSettings>(setting.Data);
                // A null property name signals that every property changed, so all the fields
                // reread the loaded object.
                OnPropertyChanged(null);
            }
        }

        private async Task SaveAsync()
        {
            IsBusy = true;
            // The setting is stored as a whole object under the printer setting type.
            await _settingsService.SaveSettingAsync(SettingType.PrinterSetting, _printerSettings);
            // The busy flag is cleared before the alert is shown, as soon as the save returns.
            IsBusy = false;
            await DialogService.ShowAlertAsync("Podešavanja štampača su sačuvana", "Štampač", "OK");
        }
    }
}
