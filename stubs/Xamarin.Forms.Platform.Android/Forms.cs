// Stands in for Xamarin.Forms.Platform.Android's Forms: the platform services (main thread, timers, sizes) Xamarin.Forms runs on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static string[] flags = new string[0];

        static bool initialized;

        public static void SetFlags(params string[] flags)
        {
            if (initialized) throw new InvalidOperationException("SetFlags must be called before Init");
            Forms.flags = flags;
        }

        public static void Init(Context activity, Bundle bundle)
        {
            if (initialized) return;
            PreloadAssemblies(Assembly.GetEntryAssembly());
            // The idiom here is always Phone, whereas Xamarin.Forms' Android Init picks Tablet on
            // wide screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetFlags(flags);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            initialized = true;
        }

        /// <summary>The app's assemblies are all loaded at start, as the Android runtime does, so Xamarin.Forms finds their attributes.</summary>
        static void PreloadAssemblies(Assembly assembly)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name.Name)) continue;
                try { PreloadAssemblies(Assembly.Load(name)); } catch (IOException) { }
            }
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// This is always Light here, whereas Xamarin.Forms on Android follows the system's
            /// night mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            /// <summary>Android's text sizes in sp.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppFolderStorage();

            /// <summary>
            /// Nothing is opened: a notice is written to the text screen instead. Xamarin.Forms on
            /// Android starts an activity to view the URI.
            /// </summary>
            public void OpenUriAction(Uri uri) => Platform.Android.Screen.Notice($"opens {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick() { if (callback()) Looper.MainLooper.Post(Tick, (long)interval.TotalMilliseconds); }
                Looper.MainLooper.Post(Tick, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication()
            {
                foreach (var activity in Android.App.Activity.Stack.ToList()) activity.Finish();
            }

            /// <summary>Text as one line of 8 dp wide characters, 20 dp high; other views 40 x 40.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
                var size = text == null ? new Size(40, 40) : new Size(Math.Min(8 * text.Length, widthConstraint), 20);
                return new SizeRequest(size);
            }
        }

        /// <summary>Frames on the main thread; animations are off on this screen, so they jump to their end.</summary>
        sealed class AndroidTicker : Ticker
        {
            readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            bool enabled;

            /// <summary>
            /// This is always false here, whereas Xamarin.Forms' Android ticker reads the system's
            /// animator duration scale.
            /// </summary>
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
                enabled = true;
                void Frame() { if (!enabled) return; SendSignals(clock.ElapsedMilliseconds); Looper.MainLooper.Post(Frame, 16); }
                Looper.MainLooper.Post(Frame, 16);
            }

            protected override void DisableTimer() => enabled = false;
        }

        /// <summary>
        /// These are fixed values, not the device's display metrics, which Xamarin.Forms' Android
        /// DeviceInfo reads.
        /// </summary>
        sealed class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(411.43, 731.43);
            public override double ScalingFactor => 2.625;
        }

        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                Style Text(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
                return new ResourceDictionary
                {
                    [Device.Styles.TitleStyleKey] = Text(24),
                    [Device.Styles.SubtitleStyleKey] = Text(16),
                    [Device.Styles.BodyStyleKey] = Text(16),
                    [Device.Styles.CaptionStyleKey] = Text(12),
                    [Device.Styles.ListItemTextStyleKey] = Text(16),
                    [Device.Styles.ListItemDetailTextStyleKey] = Text(14),
                };
            }
        }

        /// <summary>Files in the app's data folder.</summary>
        sealed class AppFolderStorage : IIsolatedStorageFile
        {
            static string PathOf(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(PathOf(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(PathOf(path), mode, access, share));
        }
    }
}
