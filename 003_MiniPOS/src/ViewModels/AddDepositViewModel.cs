/*
 * Lets the user register a cash deposit or withdrawal with the fiscal service and then print it.
 * InitializeAsync loads the application, store and printer settings, which are stored as JSON, and
 * then preselects a plus deposit of the store's default amount. OkCommandAsync turns the checkbox
 * state into a deposit type and has FiskalizujDepozit send the deposit through the fiscalization
 * manager. It then prints the returned DepositDto over the printer connection named in the
 * settings, broadcasts the amount and type through MessagingCenter and returns to the root page.
 * The _radimDepozit flag blocks a second fiscalization once one has succeeded.
 */
namespace MiniPOS.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DataModel;
    using Xamarin.Forms;
    using MiniPOS.Extensions;
    using MiniPOS.Services;
    using MiniPOS.ViewModels.Base;
    using MiniPOS.Resources.Texts;
    using Newtonsoft.Json;
    using Microsoft.AppCenter.Crashes;
    using Bluetooth.Xamarin.Abstractions;
    using MiniPOS.Interfaces;
    using MiniPOS.Helpers;

    public class AddDepositViewModel : ViewModelBase
    {
        private readonly IFiskalizacijaManager _fiskalizacijaManager;
        private readonly ISettingsService _settingsService;
        private bool _isPlusChecked = false;
        private bool _isMinusChecked = false;
        /// <summary>
        /// Set when a fiscalization starts and cleared only when it fails or gets no response.
        /// After one successful deposit, every later call to FiskalizujDepozit returns null without
        /// sending anything.
        /// </summary>
        private bool _radimDepozit;
        /// <summary>
        /// These start as default instances so that code reading them still works when a setting
        /// row is missing. LoadApplicationSettings replaces each one only when its row exists.
        /// </summary>
        private ApplicationSettings ApplicationSettings { get; set; } = new ApplicationSettings();
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
        private PopupDepositInfo _popupDepositInfo = new PopupDepositInfo()
        {
            DepositType = DepositType.Plus,
            Amount = 0.0f
        };

        public AddDepositViewModel(
            IFiskalizacijaManager fiskalizacijaManager,
            ISettingsService settingsService)
        {
            _fiskalizacijaManager = fiskalizacijaManager;
            _settingsService = settingsService;
            PageTitle = "Prijava Depozita";
        }

        public bool IsPlusChecked
        {
            get => _isPlusChecked;
            set
            {

                _isPlusChecked = value;
                RaisePropertyChanged(() => IsPlusChecked);
            }
        }

        public bool IsMinusChecked
        {
            get => _isMinusChecked;
            set
            {

                _isMinusChecked = value;
                RaisePropertyChanged(() => IsMinusChecked);
            }
        }

        public PopupDepositInfo PopupDepositInfo
        {
            get => _popupDepositInfo;
            set
            {
                _popupDepositInfo = value;
                RaisePropertyChanged(() => PopupDepositInfo);
            }
        }

        public async Task GoBack()
        {
            await NavigationService.NavigateToRootPage();

        }

        private async Task LoadApplicationSettings()
        {
            // Each setting is a stored row whose Data string holds JSON for the matching settings
            // class. Rows are picked by their SettingType, cast to long.
            var setting = await _settingsService.GetSettingAsync(x => x.SettingType == (long)DataModel.Enums.SettingType.ApplicationSetting);
            if (setting != null)
            {
                ApplicationSettings = JsonConvert.DeserializeObject<ApplicationSettings>(setting.Data);
            }

            setting = await _settingsService.GetSettingAsync(x => x.SettingType == (long)DataModel.Enums.SettingType.StoreSetting);
            if (setting != null)
            {
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(setting.Data);
            }

            var settingPrinter = await _settingsService.GetSettingAsync(x => x.SettingType == (long)DataModel.Enums.SettingType.PrinterSetting);
            if (settingPrinter != null)
            {
                PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(settingPrinter.Data);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            await LoadApplicationSettings();
            // DepositDefault comes from the stored store settings, or from a default StoreSettings
            // when none is stored. It is narrowed to float to fit the popup's Amount.
            PopupDepositInfo.Amount = (float)StoreSettings.DepositDefault;
            PopupDepositInfo.DepositType = DepositType.Plus;
            IsPlusChecked = true;
            // Setting Amount and DepositType changes the existing object without going through the
            // PopupDepositInfo setter, so the change is raised here to make bindings refresh.
            RaisePropertyChanged(() => PopupDepositInfo);
            IsBusy = false;
        }

        public async Task OkCommandAsync()
        {
            IsBusy = true;

            // Only IsPlusChecked decides the type: anything other than a checked plus box gives
            // Minus.
            var popupInfo = new PopupDepositInfo
            {
                DepositType = IsPlusChecked ? DepositType.Plus : DepositType.Minus
            };

            popupInfo.Amount = PopupDepositInfo.Amount;
            // The type is written back before FiskalizujDepozit runs, because that method reads it
            // from PopupDepositInfo to choose INITIAL or WITHDRAW.
            PopupDepositInfo.DepositType = popupInfo.DepositType;

            // The result is null when the guard flag is set, when the service returns null, or
            // when sending throws. Fiscalization errors are shown inside that method and are not
            // thrown here.
            var depositDto = await FiskalizujDepozit();
            try
            {
                IsBusy = false;
                // Only a deposit that the fiscal service accepted is printed. IsBusy is switched
                // back on just for the print.
                if (depositDto != null)
                {
                    IsBusy = true;
                    await PrintDepositAsync(depositDto);
                }
            }
            catch(Exception ex)
            {
                await DialogService.ShowAlertAsync("Neispravno štampa depozita " + ex.Message, AppResources.Warning, AppResources.DialogOk);
            }
            // The entered amount and chosen type are broadcast under the PopupDepositInfo message
            // name whether or not fiscalization or printing succeeded.
            MessagingCenter.Send(popupInfo, "PopupDepositInfo");
            IsBusy = false;
            await GoBack();
        }

        public ICommand CancelCommand => new Command(async () => await CancelCommandAsync());
        private async Task CancelCommandAsync()
        {
            await GoBack();
        }

        private async Task<DepositDto> FiskalizujDepozit()
        {
            // A deposit already registered by this view model is not sent again.
            if(_radimDepozit)
            {
                return null;
            }
            _radimDepozit = true;
            var popup = PopupDepositInfo;
            // The API DTO copies the tax number, TCR code, operation and time from this entity and
            // takes the same generated Id, so both describe one deposit. A plus type maps to
            // INITIAL and a minus type to WITHDRAW.
            var deposit = new Entity.Deposit()
            {
                Id = Generator.GenerateKey(),
                CashAmt = (decimal)popup.Amount,
                Pib = StoreSettings.TaxNumber,
                TCRCode = StoreSettings.TcrCode,
                Operation = popup.DepositType == DepositType.Plus ? DataModel.Enums.CashDepositOperationType.INITIAL : DataModel.Enums.CashDepositOperationType.WITHDRAW,
                ChangeDateTime = DateTime.UtcNow.ToLocalTime()
            };

            var depositApi = new DataModel.DTO.Apis.DepositDto
            {
                Amount = (decimal)popup.Amount,
                Pib = deposit.Pib,
                TCRCode = deposit.TCRCode,
                Operation = deposit.Operation,
                ChangeDateTime = deposit.ChangeDateTime
            };
            depositApi.Id = deposit.Id;

            try
            {
                var response = await _fiskalizacijaManager.FiskalizujDepozitAsync(depositApi);
                if (response != null)
                {
                    // The response Description becomes the receipt's Fcdc. Operator code and name
                    // come from the default operator in AppSettings and are null when there is
                    // none. Shop details are copied from the store settings.
                    return new DepositDto()
                    {
                        Amount = depositApi.Amount,
                        Fcdc = response.Description,
                        ChangeDateTime = depositApi.ChangeDateTime,
                        OperaterCode = AppSettings.Settings.DefaultOperater?.OperaterCode,
                        OperaterName = AppSettings.Settings.DefaultOperater?.Name,
                        Operation = (int)depositApi.Operation,
                        Pib = depositApi.Pib,
                        TCRCode = depositApi.TCRCode,
                        ShopInfo = new ShopInfo()
                        {
                            CompanyName = StoreSettings?.CompanyName,
                            CompanyAddress = StoreSettings?.CompanyAddress,
                            CompanyTown = StoreSettings?.CompanyTown,
                            ShopName = StoreSettings?.StoreName,
                            ShopAddress = StoreSettings?.StoreAddress,
                            PhoneNumber = StoreSettings?.Mobile,
                            TaxNumber = StoreSettings?.TaxNumber,
                            BusinessUnitCode = StoreSettings?.BusinessUnitCode,
                            TcrCode = StoreSettings?.TcrCode
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the session's app info and shown to the user. Control
                // then falls through to release the flag.
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                await DialogService.ShowAlertAsync("Neispravno slanje depozita na fiskalizaciju " + ex.Message, "Fiskalizacija", "U Redu");
            }
            // Nothing was registered, so the deposit may be tried again.
            _radimDepozit = false;
            return null;
        }

        private async Task PrintDepositAsync(DepositDto depositDto)
        {
            // The printer connection type picks the path. Network and serial printers are resolved
            // through DependencyService and initialised with the printer settings before printing;
            // any other type uses the app's Bluetooth adapter.
            if (PrinterSettings.ConnectionType == DataModel.Enums.ConnectionType.Network)
            {
                var printerNetwork = DependencyService.Get<IPrinterNetwork>();
                printerNetwork.Init(PrinterSettings);
                if (await printerNetwork.Deposit(depositDto) == false)
                {
                    // Deposit returning false means the print failed, and the printer's Greska
                    // text goes into the message.
                    await DialogService.ShowAlertAsync($"Nije moguće štampati, greška {printerNetwork.Greska}", "Greška kod štampe", "Ok");
                }
            }
            else if (PrinterSettings.ConnectionType == DataModel.Enums.ConnectionType.SerialPort)
            {
                var printerSerialPort = DependencyService.Get<IPrinterSerialPort>();
                printerSerialPort.Init(PrinterSettings);
                if (await printerSerialPort.Deposit(depositDto) == false)
                {
                    await DialogService.ShowAlertAsync($"Nije moguće štampati, greška {printerSerialPort.Greska}", "Greška kod štampe", "Ok");
                }
            }
            else
            {
                var adapter = App.BluetoothAdapter;
                // If enabling does not turn Bluetooth on at once, the next check fails and the
                // deposit is neither printed nor reported.
                if (!adapter.IsBluetoothTurnOn)
                    adapter.Enable();

                if (adapter.IsBluetoothTurnOn)
                {
                    ((IPrinterAbstract)adapter).Init(PrinterSettings);
                    // The adapter itself serves as the printer, so it is initialised with the
                    // printer settings before the deposit is sent to it.
                    if (await ((IPrinterAbstract)adapter).Deposit(depositDto) == false)
                    {
                        await DialogService.ShowAlertAsync(AppResources.PrintError, AppResources.Warning, "OK");
                    }
                }
            }
        }
    }
}
