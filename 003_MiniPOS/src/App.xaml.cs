/*
 * Boots the app from the constructor. It registers the UI component license, loads the XAML,
 * starts App Center analytics and crash reporting, picks and applies a culture, and enables extra
 * code-page encodings. It then decides demo or live fiscalization from the stored session, applies
 * any saved server addresses, builds the AutoMapper configuration once and shows NavigationView.
 * Any exception during start-up is sent to Crashes with session info and rethrown. Static members
 * hold the Bluetooth adapter, an order-completed flag and a background flag that OnSleep and
 * OnResume toggle.
 */
using Xamarin.Forms;
using AutoMapper;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MiniPOS.AppSettings;
using MiniPOS.Automap;
using MiniPOS.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.Views;
using Syncfusion.Licensing;
using System;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.Text;
using Bluetooth.Xamarin.Abstractions;
using Fiskalizacija.Efi;
using MiniPOS.Models;

namespace MiniPOS
{
    public partial class App : Application
    {
        /// <summary>
        /// Assigned only through SetBluetoothAdapter and stays null until that is called.
        /// </summary>
        public static IMPosBluetooth BluetoothAdapter;
        public static bool IsOrderCompleted = false;

        /// <summary>
        /// True between OnSleep and OnResume; the private setter means only this class changes it.
        /// </summary>
        public static bool IsInBackgrounded { get; private set; }
        /// <summary>
        /// Static, so it is shared by every App instance; once true, InitApp skips building
        /// MapperConfiguration again.
        /// </summary>
        public static bool IsMapperInitialized = false;
        public App()
        {
            try
            {
                SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
                InitializeComponent();

                AppCenter.Start("android={Your Android App secret here};" +
              "uwp={Your UWP App secret here};" +
              "ios={Your iOS App secret here}",
              typeof(Analytics), typeof(Crashes));

                string languageSelected = string.Empty;

                // A stored choice wins. Otherwise the device's two-letter UI language is used when
                // Settings.Languages lists it, else Settings.DefaultLanguage. So a device whose
                // language code has no entry falls back to the default.
                if (string.IsNullOrEmpty(Settings.LanguageSelected))
                {
                    //Get default language
                    var systemLanguageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                    var isAvailable = Settings.Languages.Any(x => x.Code == systemLanguageCode);
                    if (isAvailable)
                    {
                        languageSelected = systemLanguageCode;
                    }
                    else
                    {
                        languageSelected = Settings.DefaultLanguage;
                    }
                }
                else
                {
                    languageSelected = Settings.LanguageSelected;
                }

                var cultureInfo = new CultureInfo(languageSelected);
                // Any culture name starting with "sr" gets a colon separator and 24-hour patterns,
                // so a time prints as 14:05 or 14:05:09, replacing that culture's own time
                // formats.
                if (languageSelected.StartsWith("sr"))
                {
                    cultureInfo.DateTimeFormat.TimeSeparator = ":";
                    cultureInfo.DateTimeFormat.ShortTimePattern = "HH:mm";
                    cultureInfo.DateTimeFormat.LongTimePattern = "HH:mm:ss";
                }

                AppResources.Culture = cultureInfo;
                CultureInfo.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentCulture = cultureInfo;

                // Lets Encoding.GetEncoding return legacy code pages beyond the few built in, so
                // it must run before any code asks for one.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                // A missing session, or one without a tenant, is replaced by the demo session and
                // forces demo fiscalization; the Sesija setter also persists the replacement. A
                // stored session with a tenant keeps its own Demo flag.
                var sesija = GlobalSettings.Sesija;
                if (sesija == null)
                {
                    GlobalSettings.Sesija = NorvovikSesija.DemoSesija();
                    Fiscalization.Demo = true;
                }
                else if (sesija.Tenant == null)
                {
                    GlobalSettings.Sesija = NorvovikSesija.DemoSesija();
                    Fiscalization.Demo = true;
                }
                else
                {
                    Fiscalization.Demo = sesija.Demo;
                }

                // Saved server settings override the default addresses; SetServer ignores empty
                // values, so a partly filled entry changes only the non-empty address.
                var serveri = GlobalSettings.Serveri;
                if(serveri!=null)
                {
                    GlobalSettings.SetServer(serveri.ServerUri, serveri.ServerAuth);
                }

                InitApp();
               
                MainPage = new NavigationView();

                // Sesija cannot be null here, because the branches above either keep a non-null
                // stored session or assign the demo one.
                Analytics.TrackEvent("Start", GlobalSettings.Sesija.GetAppInfo());
            }
            catch (Exception e)
            {
                // The session may still be null if the failure happened before it was assigned,
                // hence the null-conditional call.
                Crashes.TrackError(e, GlobalSettings.Sesija?.GetAppInfo());
                throw;
            }
        }

        public static void SetBluetoothAdapter(IMPosBluetooth bluetoothAdapter)
        {
            BluetoothAdapter = bluetoothAdapter;
        }

        void InitApp()
        {
            if (!IsMapperInitialized)
            {
                MappingProfile();
            }
        }

        /// <summary>
        /// Shared AutoMapper configuration built from AutomapperProfilePos; it is null until
        /// MappingProfile runs.
        /// </summary>
        public static MapperConfiguration MapperConfiguration { get; set; }

        public void MappingProfile()
        {
            MapperConfiguration = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new AutomapperProfilePos());
            });

            IsMapperInitialized = true;
        }

        protected override void OnStart()
        {

        }

        protected override void OnResume()
        {
            base.OnResume();
            IsInBackgrounded = false;
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            IsInBackgrounded = true;
        }

    }
}
