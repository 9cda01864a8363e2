// Stands in for Microsoft.AppCenter (Analytics, Crashes): what would be sent is written to appcenter.log in the app data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly object _gate = new object();
        static readonly List<Type> _services = new List<Type>();

        public static string LogFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "appcenter.log");

        /// <summary>
        /// The app secret is ignored in this stub, unlike the real SDK, which sends what it
        /// collects under that secret.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            _services.AddRange(services.Where(s => !_services.Contains(s)));
            Log("Start", "services: " + string.Join(", ", services.Select(s => s.Name)));
        }

        internal static bool IsStarted(Type service) => _services.Contains(service);

        internal static void Log(string kind, string text, IDictionary<string, string> properties = null)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {kind}: {text}";
            if (properties != null && properties.Count > 0)
                line += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            try
            {
                lock (_gate)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
                AppCenter.Log("Event", name, properties);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// The attachments are ignored here, unlike the real Crashes, which uploads them with the
        /// error report.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params object[] attachments)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
                AppCenter.Log("Error", exception?.ToString(), properties);
        }
    }
}
