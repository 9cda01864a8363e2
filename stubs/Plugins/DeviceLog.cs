// Stands in for the devices behind the Xamarin plugins: what they were asked to do goes to the screen as a toast and to plugins.log in the app data folder.
using System;
using System.IO;
using Xamarin.Forms;

namespace Plugin
{
    internal static class DeviceLog
    {
        static readonly object _gate = new object();

        static string LogFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "plugins.log");

        public static void Report(string text)
        {
            try
            {
                lock (_gate)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {text}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
            }
            MessagingCenter.Send<object, string>(typeof(DeviceLog), "Screen.Toast", text);
        }
    }
}
