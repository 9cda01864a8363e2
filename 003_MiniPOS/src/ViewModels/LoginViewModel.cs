/*
 * Drives the sign-in screen. The constructor fills the user name and password from the last
 * successful login, or from demo defaults, and sets the tenant name from the current session.
 * SignInAsync checks that all three fields are non-empty, then calls the authentication service.
 * On success it saves the credentials, closes the modal, and loads store settings once through
 * LoadSetting. It then publishes either an immediate-sync message or a timer-start message through
 * MessagingCenter.
 */
using DataModel;

using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.Validations;
using MiniPOS.ViewModels.Base;

using Newtonsoft.Json;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Each ValidatableObject holds a field value and its rule list; AddValidations must add
        /// the rules before Validate is called.
        /// </summary>
        private ValidatableObject<string> _userName;
        private ValidatableObject<string> _password;
        private ValidatableObject<string> _tenantName;
        private bool _demo;
        private string _usernameHint;
        private string _passwordHint;
        private bool _isUserNameValid;
        private bool _isPasswordValid;
        private bool _isTenantNameValid;
        private bool _userNameHasError;
        private string _userNameErrorMessage;
        private bool _passwordHasError;
        private string _passwordErrorMessage;
        private bool _tenantNameHasError;
        private string _tenantNameErrorMessage;

        /// <summary>
        /// Relative coordinates, so the background gradient runs diagonally from the top-left
        /// corner to the bottom-right corner.
        /// </summary>
        public Point BackgroundGradientStartPoint { get; set; } = new Point(0, 0);

        public Point BackgroundGradientEndPoint { get; set; } = new Point(1, 1);        

        public LoginViewModel(IAuthenticationService authenticationService, ISettingsService settingsService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _userName = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            _tenantName = new ValidatableObject<string>();

            // Rules are attached before any Value is set, so they are in place before the first
            // Validate call.
            AddValidations();
            // Only the user name and password flags start true; IsTenantNameValid keeps its
            // default false until Validate runs.
            IsUserNameValid = true;
            IsPasswordValid = true;

            var lastUser = GlobalSettings.LastUser;
            if (lastUser != null)
            {
                UserName.Value = lastUser.Name;
                Password.Value = lastUser.Pass;
            }
            else
            {
                UserName.Value = "demo-user";
                Password.Value = "<password>";
            }

            // With no session tenant, the name falls back to "Demo", and the check below then
            // turns Demo on.
            TenantName.Value = GlobalSettings.Sesija?.Tenant?.Name ?? "Demo";
            // Case-insensitive match through ToUpper, so "demo" or "Demo" both count; Demo is only
            // ever switched on here, never off.
            if (GlobalSettings.Sesija?.Demo == true || TenantName.Value.ToUpper() == "DEMO")
            {
                Demo = true;
            }

            UsernameHint = AppResources.Username;
            PasswordHint = AppResources.Password;
        }
        public string UsernameHint
        {
            get { return _usernameHint; }
            set { _usernameHint = value; RaisePropertyChanged(() => UsernameHint); }
        }
        public string PasswordHint
        {
            get { return _passwordHint; }
            set { _passwordHint = value; RaisePropertyChanged(() => PasswordHint); }
        }
        public bool IsUserNameValid
        {
            get { return _isUserNameValid; }
            set { _isUserNameValid = value; RaisePropertyChanged(() => IsUserNameValid); }
        }
        public bool IsPasswordValid
        {
            get { return _isPasswordValid; }
            set { _isPasswordValid = value; RaisePropertyChanged(() => IsPasswordValid); }
        }
        public bool IsTenantNameValid
        {
            get { return _isTenantNameValid; }
            set { _isTenantNameValid = value; RaisePropertyChanged(() => IsTenantNameValid); }
        }
        public bool UserNameHasError
        {
            get { return _userNameHasError; }
            set { _userNameHasError = value; RaisePropertyChanged(() => UserNameHasError); }
        }
        public string UserNameErrorMessage
        {
            get { return _userNameErrorMessage; }
            set { _userNameErrorMessage = value; RaisePropertyChanged(() => UserNameErrorMessage); }
        }
        public bool PasswordHasError
        {
            get { return _passwordHasError; }
            set { _passwordHasError = value; RaisePropertyChanged(() => PasswordHasError); }
        }
        public string PasswordErrorMessage
        {
            get { return _passwordErrorMessage; }
            set { _passwordErrorMessage = value; RaisePropertyChanged(() => PasswordErrorMessage); }
        }
        public bool TenantNameHasError
        {
            get { return _tenantNameHasError; }
            set { _tenantNameHasError = value; RaisePropertyChanged(() => TenantNameHasError); }
        }
        public string TenantNameErrorMessage
        {
            get { return _tenantNameErrorMessage; }
            set { _tenantNameErrorMessage = value; RaisePropertyChanged(() => TenantNameErrorMessage); }
        }
        /// <summary>
        /// Notification fires only when the whole object is replaced; edits to its Value do not
        /// pass through this setter.
        /// </summary>
        public ValidatableObject<string> UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }
        public ValidatableObject<string> Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }
        public ValidatableObject<string> TenantName
        {
            get { return _tenantName; }
            set
            {
                _tenantName = value;
                OnPropertyChanged("TenantName");
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command that wraps SignInAsync.
        /// </summary>
        public ICommand SignInCommand => new Command(async () => await SignInAsync());
        private async Task SignInAsync()
        {
            IsBusy = true;

            // A failed validation or a false login result skips everything below, and the method
            // only clears IsBusy at the end.
            if (Validate())
            {
                if (await _authenticationService.LoginAsync(UserName.Value, Password.Value))
                {

                    // Saving happens only after the service accepts the login, so the next
                    // constructor run pre-fills these values.
                    GlobalSettings.LastUser = new LastUser() { Name = UserName.Value, Pass = Password.Value };
                    // IsBusy is cleared before the modal closes; LoadSetting sets it again while
                    // it fetches settings.
                    IsBusy = false;
                    await NavigationService.RemoveModalAsync();
                    // Store settings are cached on the view model, so later sign-ins on the same
                    // instance skip the settings query.
                    if (StoreSettings == null)
                    {
                        await LoadSetting();
                    }
                    // Sync messages go out only when the loaded settings name a business unit;
                    // with no settings or an empty code, nothing is published.
                    if (!string.IsNullOrEmpty(StoreSettings?.BusinessUnitCode))
                    {
                        // The first successful login clears the flag and asks for an immediate
                        // sync; every later login instead starts the timer.
                        if (Settings.IsFirstTimeLoggedIn)
                        {
                            Settings.IsFirstTimeLoggedIn = false;
                            MessagingCenter.Send<string>("", Settings.SyncImmediately);
                        }
                        else
                        {
                            MessagingCenter.Send<string>("", Settings.TimerRequestStart);
                        }
                    }
                }
            }

            // Reached on every path that does not throw, so the busy state is cleared whether
            // validation or login failed.
            IsBusy = false;
        }


        public ICommand OtvoriRegistracijuCommand => new Xamarin.Forms.Command(async () => await OtvoriRegistracijuAsync());
        private async Task OtvoriRegistracijuAsync()
        {
            await NavigationService.NavigateToModalAsync<ServerTenantViewModel>(null);
        }

        StoreSettings StoreSettings { get; set; }
        public bool Demo
        {
            get { return _demo; }
            set { _demo = value; RaisePropertyChanged(() => Demo); }
        }
        /// <summary>
        /// Fetches the stored setting whose type is StoreSetting and deserializes its JSON Data. If
        /// the record is missing or deserializes to null, the earlier StoreSettings value is kept.
        /// </summary>
        public async Task LoadSetting()
        {
            IsBusy = true;
            var settings = await _settingsService.GetSettingAsync(x => x.SettingType == (int)DataModel.Enums.SettingType.StoreSetting);
            if (settings != null)
            {
                var storeSettings = JsonConvert.DeserializeObject<StoreSettings>(settings.Data);
                if (storeSettings != null)
                {
                    StoreSettings = storeSettings;
                }
            }
            IsBusy = false;
        }
        private void AddValidations()
        {
            _userName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "User name is required !" });
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Password is required !" });
            _tenantName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Tenant Name is required !" });
        }

        /// <summary>
        /// All three Validate calls run before the &amp;&amp; combine, so every flag is refreshed
        /// even when the first field fails. For example, an empty user name with a filled password
        /// and tenant gives false, true, true and returns false.
        /// </summary>
        private bool Validate()
        {
            IsUserNameValid = _userName.Validate();
            IsPasswordValid = _password.Validate();
            IsTenantNameValid = _tenantName.Validate();
            return IsUserNameValid && IsPasswordValid && IsTenantNameValid;
        }
    }
}
