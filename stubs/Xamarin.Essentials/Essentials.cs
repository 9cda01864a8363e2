// Stands in for Xamarin.Essentials, whose .NET build throws: preferences in a JSON file in the app data folder, network state of this machine, main thread of Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// This does nothing, whereas Xamarin.Essentials' Init records the activity its Android
        /// features rely on.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
    }

    /// <summary>
    /// Only string, DateTime and bool overloads exist here. Xamarin.Essentials' Preferences also
    /// has int, long, float and double overloads, sharedName variants, ContainsKey and Remove.
    /// </summary>
    public static class Preferences
    {
        static readonly object _gate = new object();
        static string _loadedFrom;
        static Dictionary<string, string> _values;

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        /// <summary>
        /// The file is read again when the app data folder has changed since the last read.
        /// </summary>
        static Dictionary<string, string> Values
        {
            get
            {
                var path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                    _loadedFrom = path;
                }
                return _values;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_loadedFrom));
            var temp = _loadedFrom + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, _loadedFrom, true);
        }

        static string GetRaw(string key)
        {
            lock (_gate)
                return Values.TryGetValue(key, out var value) ? value : null;
        }

        static void SetRaw(string key, string value)
        {
            lock (_gate)
            {
                Values[key] = value;
                Save();
            }
        }

        public static void Clear()
        {
            lock (_gate)
            {
                Values.Clear();
                Save();
            }
        }

        public static string Get(string key, string defaultValue) => GetRaw(key) ?? defaultValue;

        public static void Set(string key, string value) => SetRaw(key, value);

        public static DateTime Get(string key, DateTime defaultValue)
        {
            var raw = GetRaw(key);
            return raw != null && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var binary)
                ? DateTime.FromBinary(binary)
                : defaultValue;
        }

        public static void Set(string key, DateTime value) => SetRaw(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        public static bool Get(string key, bool defaultValue) => bool.TryParse(GetRaw(key), out var value) ? value : defaultValue;

        public static void Set(string key, bool value) => SetRaw(key, value.ToString());
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    /// <summary>
    /// Only NetworkAccess is offered. Xamarin.Essentials also has ConnectionProfiles and the
    /// ConnectivityChanged event.
    /// </summary>
    public static class Connectivity
    {
        /// <summary>
        /// Internet when a working interface other than loopback has a gateway, Local when one has none.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .ToList();
                if (up.Count == 0)
                    return NetworkAccess.None;
                return up.Any(n => n.GetIPProperties().GatewayAddresses.Count > 0) ? NetworkAccess.Internet : NetworkAccess.Local;
            }
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }
}
