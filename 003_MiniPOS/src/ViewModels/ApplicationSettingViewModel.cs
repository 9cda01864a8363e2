/*
 * Edits the application settings through bound switches and a server field that read and write one
 * ApplicationSettings object directly. InitializeAsync replaces that object with the JSON stored
 * in the ApplicationSetting row, if there is one. SaveAsync hands the whole object to the settings
 * service under the same type, then confirms with an alert.
 */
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
    /// The register's own rules for the sale (stock, prices, images) and the EFI address used when
    /// the register fiscalizes by itself. Stored as JSON in the application setting row.
    /// </summary>
    public class ApplicationSettingViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Starts with defaults so bindings work before loading, and the defaults remain when no
        /// row is stored.
        /// </summary>
        private ApplicationSettings _applicationSettings = new ApplicationSettings();

        public ApplicationSettingViewModel(ISettingsService settingsService) : base()
        {
            _settingsService = settingsService;
            PageTitle = "Aplikacija";
        }

        /// <summary>
        /// Each property forwards to _applicationSettings, so the object saved is exactly what the
        /// controls changed, with no separate copy.
        /// </summary>
        public bool IsPreventSellWhenNegative
        {
            get => _applicationSettings.IsPreventSellWhenNegative;
            set { _applicationSettings.IsPreventSellWhenNegative = value; RaisePropertyChanged(() => IsPreventSellWhenNegative); }
        }

        public bool IsDisplayStockBalanceQty
        {
            get => _applicationSettings.IsDisplayStockBalanceQty;
            set { _applicationSettings.IsDisplayStockBalanceQty = value; RaisePropertyChanged(() => IsDisplayStockBalanceQty); }
        }

        public bool IsEnableStaffCannotAdjustSalePrice
        {
            get => _applicationSettings.IsEnableStaffCannotAdjustSalePrice;
            set { _applicationSettings.IsEnableStaffCannotAdjustSalePrice = value; RaisePropertyChanged(() => IsEnableStaffCannotAdjustSalePrice); }
        }

        public bool IsEnableDisplayProductImage
        {
            get => _applicationSettings.IsEnableDisplayProductImage;
            set { _applicationSettings.IsEnableDisplayProductImage = value; RaisePropertyChanged(() => IsEnableDisplayProductImage); }
        }

        public string EfiTaxProductionServer
        {
            get => _applicationSettings.EfiTaxProductionServer;
            set { _applicationSettings.EfiTaxProductionServer = value; RaisePropertyChanged(() => EfiTaxProductionServer); }
        }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());

        public override async Task InitializeAsync(object navigationData)
        {
            var setting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.ApplicationSetting);
            if (setting != null)
            {
                // The whole object is replaced, so edits made on the old one are lost.
                // OnPropertyChanged(null) tells bindings that every property changed.
                _applicationSettings = JsonConvert.DeserializeObject<ApplicationSettings>(setting.Data);
                OnPropertyChanged(null);
            }
        }

        private async Task SaveAsync()
        {
            IsBusy = true;
            // The alert below appears only after this save completes.
            await _settingsService.SaveSettingAsync(SettingType.ApplicationSetting, _applicationSettings);
            IsBusy = false;
            await DialogService.ShowAlertAsync("Podešavanja aplikacije su sačuvana", "Aplikacija", "OK");
        }
    }
}
