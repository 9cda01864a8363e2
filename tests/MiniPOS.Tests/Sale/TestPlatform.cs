using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MiniPOS.Tests.Sale
{
    /// <summary>
    /// Xamarin.Forms platform services for tests: the calling thread is the main thread, and the
    /// application has one navigation page.
    /// </summary>
    sealed class TestPlatform : IPlatformServices
    {
        /// <summary>
        /// Guards the one-time setup, so later calls to Start only reset per-test state.
        /// </summary>
        static bool started;

        /// <summary>
        /// The alerts shown; each is answered with its accept button.
        /// </summary>
        public static readonly System.Collections.Generic.List<string> Alerts = new System.Collections.Generic.List<string>();

        public static void Start()
        {
            if (!started)
            {
                Device.PlatformServices = new TestPlatform();
                DependencyService.Register<ISystemResourcesProvider, TestResources>();
                // The Alerts list itself is the subscriber; answering true makes an awaited alert
                // complete as if its accept button were pressed.
                MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, alert) =>
                {
                    Alerts.Add(alert.Message);
                    alert.SetResult(true);
                });
                started = true;
            }
            // Cleared on every call so each test sees only the alerts its own steps raised.
            Alerts.Clear();
            // A new Application per call discards any navigation stack left by an earlier test.
            Application.Current = new Application { MainPage = new NavigationPage(new ContentPage()) };
            // A page off the platform keeps its alerts pending.
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Application.Current.MainPage, true);
        }

        /// <summary>
        /// Together with the inline BeginInvokeOnMainThread, work posted to the main thread runs
        /// synchronously on the caller.
        /// </summary>
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => null;
        /// <summary>
        /// Distinct drops the Android assembly again if it is already loaded in the domain.
        /// </summary>
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Append(typeof(MiniPOS.Droid.MainActivity).Assembly).Distinct().ToArray(); // the Android head's services, as at the app's start
        public string GetHash(string input) => input;
        public string GetMD5Hash(string input) => input;
        /// <summary>
        /// Every named font size is 14, whatever the size or element type.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => null;
        public void OpenUriAction(Uri uri) { }
        /// <summary>
        /// The callback is never invoked, so timers never fire.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        /// <summary>
        /// Every view measures 40 by 40 regardless of constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 40));

        sealed class TestResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
