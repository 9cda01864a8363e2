/*
 * Reports the app's version name to shared code through the Forms DependencyService. The package
 * info is read once, when the service is created, and reused on each call.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using MiniPOS.Services;

[assembly: Xamarin.Forms.Dependency(typeof(RealEstate.Mobile.Android.AndroidAppVersion))]
namespace RealEstate.Mobile.Android
{
    public class AndroidAppVersion : IAppVersion
    {
        private PackageInfo _appInfo;
        
        public AndroidAppVersion()
        {
            Context app = Application.Context;
            _appInfo = app.PackageManager.GetPackageInfo(app.PackageName, 0);
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }
    }
}
