/*
 * The Android close service, registered with DependencyService, ends the whole process at once.
 */
using MiniPOS.Droid.Platform;
using MiniPOS.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(CloseApplication))]
namespace MiniPOS.Droid.Platform
{
    public class CloseApplication : ICloseApplication
    {
        public void closeApplication()
        {
            System.Environment.Exit(0);
        }
    }
}
