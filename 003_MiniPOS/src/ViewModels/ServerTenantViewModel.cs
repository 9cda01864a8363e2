/*
 * Backs a screen that picks the API and identity server pair and the subscription a device is
 * bound to. The constructor fills its bindable properties from the current session and
 * GlobalSettings. Three commands act on those properties. One switches the server pair by a
 * numeric code. One authenticates a new tenant and saves it. One resets the device to the default
 * servers and the demo session. Both the tenant change and the reset write the server and tenant
 * into the stored setting of the ServerSetting type, looked up through the settings service.
 */
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;
using DataModel.Enums;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class ServerTenantViewModel : ViewModelBase
    {
        private string _server;
        private string _serverAuth;
        private string _tenantId;
        private string _pretplata;
        private string _pib;
        private bool _demo;

        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly IMiniPosService _miniPosService;
        /// <summary>
        /// Target pair for ClearTenantAsync. It is the same pair as code 0 in ChangeServer and is
        /// separate from the GlobalSettings default endpoints the constructor falls back to.
        /// </summary>
        private string defaultServer = "https://api.server-one.example";
        private string defaultServerAuth = "https://id.server-one.example";      

        public ServerTenantViewModel
            (IAuthenticationService authenticationService,
             ISettingsService settingsService,
             IMiniPosService miniPosService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _miniPosService = miniPosService;

            // A session on the tenant named DEMO, in any letter case, is not carried into the
            // form. The subscription is blanked, Pib stays null and the Demo flag is off, so the
            // user must type a tenant before ChangeTenantAsync accepts it.
            if (GlobalSettings.Sesija?.Tenant?.Name.ToUpper() == "DEMO")
            {
                _pretplata = null;
                _demo = false;
            }
            else
            {
                _pretplata = GlobalSettings.Sesija?.Tenant?.Name;
                _pib = GlobalSettings.Sesija?.Tenant?.Pib;
                if (GlobalSettings.Sesija != null)
                {
                    _demo = GlobalSettings.Sesija.Demo;
                }
            }

            // Loaded server settings take precedence; with none, the global default endpoints are
            // shown.
            _server = GlobalSettings.Serveri?.ServerUri ?? GlobalSettings.DefaultServerEndpoint;
            _serverAuth = GlobalSettings.Serveri?.ServerAuth ?? GlobalSettings.DefaultIdentityServerEndpoint;
        }

        public string Server
        {
            get => _server;
            set
            {
                _server = value;
                RaisePropertyChanged(() => Server);
            }
        }
        public string ServerAuth
        {
            get => _serverAuth;
            set
            {
                _serverAuth = value;
                RaisePropertyChanged(() => ServerAuth);
            }
        }

        public string Pretplata
        {
            get => _pretplata;
            set
            {
                _pretplata = value;
                RaisePropertyChanged(() => Pretplata);
            }
        }
        public string Pib
        {
            get => _pib;
            set
            {
                _pib = value;
                RaisePropertyChanged(() => Pib);
            }
        }
        public bool Demo
        {
            get => _demo;
            set
            {
                _demo = value;
                RaisePropertyChanged(() => Demo);
            }
        }

        /// <summary>
        /// Each read of these properties builds a new Command wrapping the matching method.
        /// </summary>
        public ICommand ChangeTenantCommand => new Command(async () => await ChangeTenantAsync());
        public ICommand ClearTenantCommand => new Command(async () => await ClearTenantAsync());
        public ICommand ChangeServerCommand => new Command<object>(async (object server) => await ChangeServer(server));

       
        /// <summary>
        /// Maps a numeric code to a preset. The code is passed as any object whose text parses as
        /// an integer. Codes 0 to 3 and 5 set both server fields, and 6 and 7 only fill the
        /// subscription name. Any other number, or text that does not parse, changes nothing. For
        /// example, the parameter "2" parses to 2 and selects the s1 hosts of the second domain.
        /// </summary>
        private Task ChangeServer(object serverPar)
        {
            if (Int32.TryParse(serverPar.ToString(), out Int32 server))
            {

                if (server == 0)
                {
                    Server = "https://api.server-one.example";
                    ServerAuth = "https://id.server-one.example";
                }
                else if (server == 1)
                {
                    Server = "https://api.server-two.example";
                    ServerAuth = "https://id.server-two.example";
                }
                else if (server == 2)
                {
                    Server = "https://s1.api.server-two.example";
                    ServerAuth = "https://s1.id.server-two.example";
                }
                else if (server == 3)
                {
                    Server = "https://s2.api.server-two.example";
                    ServerAuth = "https://s2.id.server-two.example";
                }
                else if (server == 5)
                {
                    // Code 5 pairs a local-network API host with the first identity server.
                    Server = "https://192.168.1.101:44380";

                    ServerAuth = "https://id.server-one.example";
                }
                else if (server == 6)
                {
                    Pretplata = "Demo";
                }
                else if (server == 7)
                {
                    Pretplata = "Naziv Pretplate";
                }
            }
            // All the work is synchronous; the completed task only satisfies the Task return type
            // that the command lambda awaits.
            return Task.FromResult(1);
        }
        
        private async Task ClearTenantAsync()
        {
            // Two separate confirmations guard the reset, and declining either one returns before
            // anything is changed.
            if (!await DialogService.ShowConfirmedAsync("Da li ste sigurni da želite deaktiviranje ovog uređaja", "Upozorenje", AppResources.DialogOk, AppResources.No))
            {
                return;
            }
            if (!await DialogService.ShowConfirmedAsync("Jeste li 100% sigurni", "Upozorenje", AppResources.DialogOk, AppResources.No))
            {
                return;
            }

            // The globals switch first, so the setting below records the demo session's tenant id
            // and name rather than the previous tenant's.
            GlobalSettings.SetServer(defaultServer, defaultServerAuth);
            GlobalSettings.Sesija = NorvovikSesija.DemoSesija();

            var novi = false;
            var postojeci = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.ServerSetting);

            // Only an existing server setting is rewritten, and it keeps its Id. With none stored,
            // the reset writes nothing to the settings service.
            if (postojeci != null)
            {
                var serverSetting = new ServerTenantSetting()
                {
                    ServerUri = defaultServer,
                    ServerAuth = defaultServerAuth,
                    TenantId = GlobalSettings.Sesija?.Tenant?.Id,
                    TenantName = GlobalSettings.Sesija?.Tenant?.Name
                };
                var setting = new Setting()
                {
                    Id = novi ? Generator.GenerateKey() : postojeci.Id,
                    SettingType = (int)SettingType.ServerSetting,
                    Data = JsonSerializer.Serialize(serverSetting)
                };


                await _settingsService.UpdateSettingAsync(setting);

            }



            // Clears the current and last user and every Xamarin.Essentials preference, whichever
            // settings branch ran above.
            GlobalSettings.User = null;
            GlobalSettings.LastUser = null;
            Preferences.Clear();
        }

        /// <summary>
        /// Validates the form, points GlobalSettings at the chosen servers and asks the
        /// authentication service to switch tenant. On success it saves the choice and closes the
        /// modal page.
        /// </summary>
        private async Task ChangeTenantAsync()
        {
            // The checks run in order and stop at the first failure with an alert: subscription,
            // then Pib, then two specific values that pass only when Demo is on. For example,
            // Pretplata "Demo" with Demo off is refused, while the same name with Demo on passes.
            if (string.IsNullOrEmpty(Pretplata))
            {
                await DialogService.ShowAlertAsync("Morate uneti pretplatu", AppResources.Error, AppResources.DialogOk);
                return;
            }
            if (string.IsNullOrEmpty(Pib))
            {
                await DialogService.ShowAlertAsync("Morate uneti Pib", AppResources.Error, AppResources.DialogOk);
                return;
            }
            if (!Demo && Pib == "02400529")
            {
                await DialogService.ShowAlertAsync("Morate uneti drugi Pib", AppResources.Error, AppResources.DialogOk);
                return;
            }
            if (!Demo && Pretplata == "Demo")
            {
                await DialogService.ShowAlertAsync("Morate uneti drugi naziv pretplate", AppResources.Error, AppResources.DialogOk);
                return;
            }
            // IsBusy stays set across the server switch and the authentication call. It is cleared
            // at the end whether or not a session came back.
            IsBusy = true;

            GlobalSettings.SetServer(Server, ServerAuth);
            // Serveri is created when absent and then assigned either way, so it mirrors the form
            // before the tenant call.
            if (GlobalSettings.Serveri == null)
            {
                GlobalSettings.Serveri = new Serveri() { ServerUri = Server, ServerAuth = ServerAuth };
            }

            GlobalSettings.Serveri.ServerUri = Server;
            GlobalSettings.Serveri.ServerAuth = ServerAuth;

            // A null result leaves the modal open and nothing saved, and the form keeps the typed
            // values for another attempt.
            var sesija = await _authenticationService.ChangeTenantAsync(Pretplata, Pib, Demo);

            if (sesija != null)
            {
                // The name the service returns replaces the typed one, so both the form and the
                // stored setting use the returned name.
                Pretplata = sesija.Name;
                _tenantId = sesija.Id;

                var serverSetting = new ServerTenantSetting()
                {
                    ServerUri = Server,
                    ServerAuth = ServerAuth,
                    TenantName = Pretplata,
                    TenantId = _tenantId
                };
                await SaveServerSetting(serverSetting);
                GlobalSettings.SetServer(Server, ServerAuth);
                await NavigationService.RemoveModalAsync();
            }
            IsBusy = false;
        }
        /// <summary>
        /// Upserts the ServerSetting record, looked up by its type. The first save inserts it under
        /// a newly generated key, and later saves update it under the existing Id. For example,
        /// with nothing stored, novi becomes true and InsertSettingAsync runs. On the next tenant
        /// change the lookup finds that record and UpdateSettingAsync reuses its Id.
        /// </summary>
        private async Task SaveServerSetting(ServerTenantSetting serverSetting)
        {
            var novi = false;
            var postojeci = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.ServerSetting);
            if (postojeci == null)
            {
                novi = true;
            }
            else
            {
                novi = false;
            }

            var setting = new Setting()
            {
                Id = novi ? Generator.GenerateKey() : postojeci.Id,
                SettingType = (int)SettingType.ServerSetting,
                Data = JsonSerializer.Serialize(serverSetting)
            };
            if (novi)
            {
                await _settingsService.InsertSettingAsync(setting);
            }
            else
            {
                setting.Id = postojeci.Id;
                await _settingsService.UpdateSettingAsync(setting);
            }
        }
    }
}
