using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace MiniPOS.Droid
{
    /// <summary>
    /// Android's part of the start: the app's data folder exists, the main thread loops, and the activity the
    /// manifest marks as launcher (SplashScreen) starts first.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Looper.PrepareMainLooper();
            var launcher = typeof(Program).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Application.Context.StartActivity(new Intent(Application.Context, launcher).SetFlags(ActivityFlags.NewTask));
            Looper.Loop();
        }
    }
}
