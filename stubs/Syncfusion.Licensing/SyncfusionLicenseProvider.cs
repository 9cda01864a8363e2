// Stands in for Syncfusion.Licensing: a licence provider that accepts no key and shows one licence warning.
using System;
using Xamarin.Forms;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        const string Warning = "Syncfusion licence: the registered key is not valid, the components run unlicensed.";

        static bool warned;

        // No key is valid here: the key is refused and the warning is shown once; the controls keep working.
        public static void RegisterLicense(string licenseKey)
        {
            if (warned)
                return;
            warned = true;
            void Send() => MessagingCenter.Send<object, string>(typeof(SyncfusionLicenseProvider), "Screen.Toast", Warning);
            // Shown once the main loop runs; without Forms.Init there is no loop and it is sent at once.
            try { Device.BeginInvokeOnMainThread(Send); }
            catch (InvalidOperationException) { Send(); }
        }
    }
}
