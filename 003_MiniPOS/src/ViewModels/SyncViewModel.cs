/*
 * Backs a sync screen: on initialization it reads the authentication state on a worker thread and
 * fills the server endpoint and tenant name from GlobalSettings for display. Its commands refresh
 * the token, run a full sync or a pull sized by BrojDana, or go back to MainViewModel. Both sync
 * commands send a timer-stop message through MessagingCenter before calling SyncDataManager and a
 * timer-start message afterwards. IsBusy is true while each of these operations runs, except the
 * navigation-only cancel.
 */
#region

using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using System;
using MiniPOS.ViewModels.Base;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

#endregion

namespace MiniPOS.ViewModels
{
    public class SyncViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly SyncDataManager _syncDataManager;

        private string _server;
        private int _brojDana;
        private bool _isAuthenticated;
        private string _tenant;

        public SyncViewModel(IAuthenticationService authenticationService, SyncDataManager syncDataManager)
        {
            _authenticationService = authenticationService;
            _syncDataManager = syncDataManager;

            
            // Starts at 7 and is passed to PullSynchronize unchanged unless the bound BrojDana
            // property is changed.
            _brojDana = 7;
        }
        public string Server
        {
            get
            {
                return _server;
            }

            set
            {
                _server = value;
                RaisePropertyChanged(() => Server);
            }
        }

        public string Tenant
        {
            get => _tenant;
            set
            {
                _tenant = value;
                RaisePropertyChanged(() => Tenant);
            }
        }

        public int BrojDana
        {
            get => _brojDana;
            set
            {
                _brojDana = value;
                RaisePropertyChanged(() => BrojDana);
            }
        }

        public bool IsAuthenticated
        {
            get => _isAuthenticated;
            set
            {
                _isAuthenticated = value;
                RaisePropertyChanged(() => IsAuthenticated);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // The service's IsAuthenticated getter runs inside Task.Run, so the property setter
            // and its change notification also run on that worker thread.
            await Task.Run(() => { return IsAuthenticated = _authenticationService.IsAuthenticated; });

            Server = GlobalSettings.DefaultServerEndpoint;
            // The null-conditional chain leaves Tenant null when there is no session or the
            // session has no tenant.
            Tenant = GlobalSettings.Sesija?.Tenant?.Name;

            IsBusy = false;
        }

        #region Commands

        public ICommand RefreshTokenCommand
        {
            // A new Command is built on every read of this property, so each binding keeps
            // whichever instance it read.
            get { return new Command(async () => await RefreshTokenAsync()); }
        }

        private async Task RefreshTokenAsync()
        {
            IsBusy = true;
            // Only a result of true updates IsAuthenticated; any other result opens the login
            // modal and leaves IsAuthenticated at its old value.
            if (await _authenticationService.RefreshTokenAsync() == true)
            {
                IsAuthenticated = _authenticationService.IsAuthenticated;
            }
            else
            {
                await NavigationService.NavigateToModalAsync<LoginViewModel>(null);
            }
            IsBusy = false;
        }

        public ICommand SyncCommand
        {
            get { return new Command( async () => await SyncAsync()); }
        }

        private async Task SyncAsync()
        {
            IsBusy = true;
            // The stop message goes out before the sync, and the start message is sent after the
            // try/catch, so the timer is restarted whether MakeSynchronize succeeds or throws.
            MessagingCenter.Send<string>(
                   "",
                   AppSettings.Settings.TimerRequestStop);
            try
            {
                await _syncDataManager.MakeSynchronize();
            }
            catch (Exception ex)
            {
                // Any exception is caught and shown as an alert, with its message appended to the
                // localized error text, so the restart message and IsBusy = false still run.
                await DialogService.ShowAlertAsync(AppResources.Error + " " + ex.Message, AppResources.Warning, AppResources.DialogOk);
            }

            MessagingCenter.Send<string>(
                 "",
                 AppSettings.Settings.TimerRequestStart);
            IsBusy = false;
        }

        public ICommand PullDataCommand
        {
            get { return new Command(async () => await PullDataAsync()); }
        }

        private async Task PullDataAsync()
        {
            IsBusy = true;
            MessagingCenter.Send<string>(
                      "",
                      AppSettings.Settings.TimerRequestStop);
            try
            {
                // Uses the same stop/start bracketing as SyncAsync and passes the current
                // BrojDana, which is 7 unless the user changed it.
                await _syncDataManager.PullSynchronize(BrojDana);
            }
            catch (Exception ex)
            {
                await DialogService.ShowAlertAsync(AppResources.Error + " " + ex.Message, AppResources.Warning, AppResources.DialogOk);
            }

            MessagingCenter.Send<string>(
                 "",
                 AppSettings.Settings.TimerRequestStart);
            IsBusy = false;
        }

        public ICommand CancelCommand
        {
            get { return new Command(async () => await CancelAsync()); }
        }

        private async Task CancelAsync()
        {
            // Navigates only; it sends no timer message and does not change IsBusy.
            await NavigationService.NavigateToAsync<MainViewModel>();
        }

        #endregion
    }
}
