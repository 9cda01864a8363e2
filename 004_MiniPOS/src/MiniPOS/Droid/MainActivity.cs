/*
 * Hosts the Xamarin.Forms application on Android and is started by the splash activity. OnCreate
 * runs in a fixed order. It sets the toolbar layouts, runs the base setup and places the local
 * database in the personal folder, copying it from the assets if absent. It then configures image
 * loading, initializes the plugins and Forms, registers the Bluetooth adapter and QR encoder,
 * subscribes to orientation messages, and loads App last. Permission results fan out to ZXing and
 * the permissions plugin, and the back button goes through the popup plugin first.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MiniPOS.Droid;
using Bluetooth.Xamarin.Droid;
using System.IO;
using MiniPOS.Infrastructure;
using EscPos.EpsonCommands;
using MiniPOS.Views;
using Messaging = Xamarin.Forms.MessagingCenter;
using Application = Android.App.Application;
using MiniPOS.AppSettings;
using System.Linq;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Config;
using System.Diagnostics;
using FFImageLoading.Helpers;
using FFImageLoading;
using Rg.Plugins.Popup;
using CrossCurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using System.Collections.Generic;
using ZXing;

namespace MiniPOS.Droid
{
    [Activity(Label = "DldPOS", MainLauncher = false, Icon = "@drawable/ic_dldpos", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {

        /// <summary>
        /// Sends image-loading log lines to the console; the exception overload appends the
        /// exception text on a new line after the message.
        /// </summary>
        public class CustomLogger : IMiniLogger
        {
            public void Debug(string message) => System.Console.WriteLine(message);
            public void Error(string errorMessage) => System.Console.WriteLine(errorMessage);
            public void Error(string errorMessage, Exception ex) => Error(errorMessage + System.Environment.NewLine + ex);
        }

        protected override void OnCreate(Bundle bundle)
        {
            // The layout resources must be set before base.OnCreate, which builds the toolbar and
            // tabs from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);

            Infrastructure.DbContext.LocalFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var dbpath = Path.Combine(MiniPOS.Infrastructure.DbContext.LocalFilePath, MiniPOS.Infrastructure.DbContext.DB_NAME);

            // Only a launch with no database file copies the seeded database out of the assets; an
            // existing file, with its data, is kept.
            if (!File.Exists(dbpath))
            {
                using (var dbInAssets = Assets.Open(DbContext.DB_NAME))
                {
                    using (var writableDB = OpenFileOutput(DbContext.DB_NAME, Android.Content.FileCreationMode.Append))
                    {
                        dbInAssets.CopyTo(writableDB);
                    }
                }
            }

            Xamarin.Forms.Forms.SetFlags("FastRenderers_Experimental");
            CachedImageRenderer.Init(true);
            var config = new Configuration()
            {
                VerboseLogging = false,
                VerbosePerformanceLogging = false,
                VerboseMemoryCacheLogging = false,
                VerboseLoadingCancelledLogging = false,
                Logger = new CustomLogger()
            };

            ImageService.Instance.Initialize(config);
            Popup.Init(this);
            Xamarin.Forms.Forms.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Acr.UserDialogs.UserDialogs.Init(this);

            App.SetBluetoothAdapter(new AndroidBluetooth());

            QrCode.ImageQr = new ImageQrCode();

            FormsPinView.Droid.PinItemViewRenderer.Init();
            PanCardView.Droid.CardsViewRenderer.Preserve();
            Xamarin.Essentials.Platform.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);

            // MainView drives orientation by message: AllowLandscape forces landscape, and
            // PreventLandscape returns to portrait.
            Messaging.Subscribe<MainView>(this, "AllowLandscape", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            });

            Messaging.Subscribe<MainView>(this, "PreventLandscape", (sender) =>
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            });

            // Tablets start in landscape, overriding the portrait orientation in the Activity
            // attribute.
            if(global::Xamarin.Forms.Device.Idiom == global::Xamarin.Forms.TargetIdiom.Tablet)
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            }

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Only the first grant result is checked. An empty array yields the default
            // Permission, Granted, so it still goes to ZXing.
            if(grantResults.FirstOrDefault() != Permission.Denied)
            {
                global::ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            else
            {
                // A denial skips ZXing and instead broadcasts ZXingRequestCameraFailed with an
                // empty string as sender.
                Messaging.Send("", AppSettings.Settings.ZXingRequestCameraFailed);
            }

            // The permissions plugin and the base class get every result, granted or not.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // When a popup is open, the plugin closes the top popup. Otherwise the base back
            // handling passed in runs.
            Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
