/*
 * Loads the store's company data when the page initializes and saves it back as the Store setting.
 * The stored setting is used first, and data passed in by navigation is used only when nothing is
 * stored. Saving sends two messages so other screens can refresh. A command opens the registration
 * page with the current data. IsBusy is raised around both loading and saving.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DataModel;
using DataModel.Enums;
using MiniPOS.AppSettings;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// The store's company data, kept as the JSON of the Store setting. Saving tells the other
    /// screens through the StoreSettingView message; the register is set up on RegistracijaView.
    /// </summary>
    public class StoreSettingViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// This starts as an empty object, so bindings have something to show before
        /// InitializeAsync finishes.
        /// </summary>
        private StoreSettings _storeSettings = new StoreSettings();

        public StoreSettingViewModel(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public StoreSettings StoreSettings
        {
            get { return _storeSettings; }
            set { _storeSettings = value; RaisePropertyChanged(() => StoreSettings); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            var setting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            // When nothing is stored and navigationData is null or not a StoreSettings, the
            // current object stays as it is.
            if (setting != null)
            {
                // If the stored Data is the JSON literal null, DeserializeObject returns null and
                // StoreSettings becomes null.
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(setting.Data);
            }
            else if (navigationData is StoreSettings storeSettings)
            {
                StoreSettings = storeSettings;
            }
            IsBusy = false;
        }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());

        private async Task SaveAsync()
        {
            IsBusy = true;
            await _settingsService.SaveSettingAsync(SettingType.StoreSetting, StoreSettings);
            // Both messages are sent with an empty string as the sender, so subscribers must
            // listen with a string sender type to receive them.
            MessagingCenter.Send<string>("", Settings.StoreSettingView);
            MessagingCenter.Send<string>("", "StoreLogoChanged");
            IsBusy = false;
            DialogService.ShowToast("Podešavanja su sačuvana");
        }

        public ICommand RegistracijaCommand => new Command(async () => await NavigationService.NavigateToAsync<RegistracijaViewModel>(StoreSettings));
    }
}
