using System.Threading.Tasks;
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
    /// View model of the flyout menu: the store shown in its header and the sign-out.
    /// </summary>
    public class MasterViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        private StoreSettings _storeSettings;

        public MasterViewModel(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public StoreSettings StoreSettings
        {
            get { return _storeSettings; }
            set { _storeSettings = value; RaisePropertyChanged(() => StoreSettings); }
        }

        public async Task LoadSetting()
        {
            var settings = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            if (settings != null)
            {
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(settings.Data);
            }
        }

        /// <summary>
        /// Stops the sync timer, forgets the signed-in user and opens the sign-in page.
        /// </summary>
        public async Task Logout()
        {
            MessagingCenter.Send<string>("", Settings.TimerRequestStop);
            GlobalSettings.User = null;
            await NavigationService.NavigateToModalAsync<LoginViewModel>(null);
        }
    }
}
