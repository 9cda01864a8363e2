/*
 * Launcher activity that shows the splash theme and hands off to MainActivity at once. On Lollipop
 * and later it makes the status bar transparent, and on tablets it asks for landscape. NoHistory
 * removes it from the back stack once it is left, so pressing back in MainActivity does not return
 * here.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using MiniPOS.Droid;
using Build = Android.OS.Build;
using Intent = Android.Content.Intent;
using Color = Android.Graphics.Color;
using Xamarin.Forms;

namespace Splash_Screen
{
    [Activity(Label = "DldPOS", MainLauncher = true, Theme = "@style/Theme.Splash",
        NoHistory = true, Icon = "@drawable/ic_dldpos",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                Window.SetStatusBarColor(Color.Transparent);
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                 RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            }
            

            
            // No delay or timer comes before the start.
            InvokeMainActivity();
        }

        void InvokeMainActivity()
        {
            StartActivity(new Intent(this, typeof(MainActivity)));
        }
    }
}
