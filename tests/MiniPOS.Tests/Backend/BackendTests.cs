/*
 * Starts the local backend, EFI and printer servers once for the whole BackendTests class, on free
 * loopback ports with their data kept in a temp folder, and points GlobalSettings at the backend.
 * The Backend collection runs these tests one at a time, because the servers and the static
 * settings are shared. Dialogs answers every confirmation with yes and turns every alert into an
 * exception, so a failing service call fails the test. SignIn is the login path that the tests in
 * both partial files use.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Linq;
using System.Threading.Tasks;
using DataModel.DTO;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using MiniPOS.Tests.Sale;
using MiniPOS.Views;
using PosServers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace MiniPOS.Tests.Backend
{
    /// <summary>
    /// Serial order is needed because these tests share static state: the servers, GlobalSettings,
    /// Preferences and MessagingCenter subscriptions.
    /// </summary>
    [CollectionDefinition("Backend", DisableParallelization = true)]
    public class BackendCollection { }

    [Collection("Backend")]
    public partial class BackendTests
    {
        static readonly string Url;

        static BackendTests()
        {
            var dir = Directory.CreateTempSubdirectory("backend").FullName;
            // Points the documents folder that the XDG_DOCUMENTS_DIR variable names at the same
            // temp folder as the servers' data.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dir);
            Servers.DataDir = Path.Combine(dir, "servers");
            Servers.BackendPort = FreePort();
            // Assigns EfiPort only while Servers' private static _efi field, read by reflection,
            // is still null.
            if (typeof(Servers).GetField("_efi", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null) Servers.EfiPort = FreePort();
            Servers.PrinterPort = FreePort();
            Servers.StartAll();
            Url = $"http://127.0.0.1:{Servers.BackendPort}";
            GlobalSettings.SetServer(Url, Url);
        }

        static int FreePort()
        {
            // Binding to port 0 makes the OS choose a free port; the port is read back and the
            // listener is released for a server to take.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        class Dialogs : IDialogService
        {
            public Task<bool> ShowConfirmedAsync(string message, string title, string okText, string cancelText) => Task.FromResult(true);
            /// <summary>
            /// An alert throws its message as an exception, so an error that a service reports
            /// through the dialog service ends the test with that text.
            /// </summary>
            public Task ShowAlertAsync(string message, string title, string buttonLabel) => throw new Exception(message);
            public void ShowAlert(string message, string title, string buttonLabel) => throw new Exception(message);
            public void ShowToast(string message, int duration = 3000) { }
        }

        static async Task<AuthenticationService> SignIn(string tenant, string pib, bool demo, string user, string password)
        {
            var auth = new AuthenticationService(new RequestService(), new Dialogs());
            // ChangeTenantAsync must return a value and LoginAsync must succeed before the service
            // is handed on.
            Assert.NotNull(await auth.ChangeTenantAsync(tenant, pib, demo));
            Assert.True(await auth.LoginAsync(user, password));
            return auth;
        }

        [Fact]
        public async Task The_token_carries_the_claims_and_an_expired_one_is_refreshed_once()
        {
            // The token lasts 1 s only during this sign-in; the finally block restores 3600 s for
            // every later test.
            Servers.BackendTokenSeconds = 1;
            AuthenticationService auth;
            try { auth = await SignIn(Servers.SeedTenant, Servers.SeedPib, false, Servers.SeedUser, Servers.SeedPassword); }
            finally { Servers.BackendTokenSeconds = 3600; }
            var user = auth.AuthenticatedUser;
            Assert.Equal(new[] { "admin" }, user.Roles);
            Assert.Equal(GlobalSettings.Sesija.Tenant.Id, user.TenantId);
            Assert.Equal(Servers.SeedUser, user.Name);
            Assert.False(string.IsNullOrEmpty(user.Id) || string.IsNullOrEmpty(user.Email));

            // Waits 2.1 s, past the 1 s lifetime, so the token has expired before the refresh.
            await Task.Delay(2100);
            Assert.False(auth.IsAuthenticated);
            var oldRefresh = user.RefreshToken;
            Assert.True(await auth.RefreshTokenAsync());
            Assert.True(auth.IsAuthenticated);
            // A refresh issues a new refresh token in place of the old one.
            Assert.NotEqual(oldRefresh, auth.AuthenticatedUser.RefreshToken);

            using var http = new HttpClient();
            var again = await http.PostAsync(Url + "/connect/token", new StringContent("grant_type=refresh_token&refresh_token=" + oldRefresh));
            // Sending the used refresh token straight to the token endpoint is answered with 400,
            // so each refresh token works only once.
            Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
        }

        [Fact]
        public async Task A_sign_up_code_made_from_the_e_mail_address_does_not_open_the_app()
        {
            TestPlatform.Start();
            var page = new CadastroApp();
            Application.Current.MainPage = page;
            // Sets the non-public IsPlatformEnabled, so the page acts as if it were rendered and
            // its prompts reach the MessagingCenter handler below.
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, true);
            page.FindByName<Entry>("txtEmail").Text = "ana@firma.me";
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, prompt) => prompt.SetResult(("ana@firma.me".Length + 10870).ToString()));
            // The private click handler is called by reflection inside a Command, so Finished
            // waits for its async void work.
            var alreadyHaveCode = typeof(CadastroApp).GetMethod("BtnCodigo_Clicked", BindingFlags.NonPublic | BindingFlags.Instance);
            try { await Finished.Run(new Command(() => alreadyHaveCode.Invoke(page, new object[] { null, EventArgs.Empty }))); }
            finally { MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName); }

            Assert.Equal("Código de segurança é inválido!", TestPlatform.Alerts.Last());
            // The invalid-code alert is shown and the main page stays the sign-up page.
            Assert.Same(page, Application.Current.MainPage);
        }

        [Fact]
        public async Task A_product_image_sent_without_a_length_is_downloaded()
        {
            TestPlatform.Start();
            var server = new HttpListener();
            var url = $"http://127.0.0.1:{FreePort()}/";
            server.Prefixes.Add(url);
            server.Start();
            var image = new byte[] { 0x89, 0x50, 0x4E, 0x47 };
            _ = Task.Run(async () =>
            {
                for (int i = 0; i < 2; i++) // the length is asked, then the image is read
                {
                    var ctx = await server.GetContextAsync();
                    // Chunked sending leaves out Content-Length, which is the case under test.
                    ctx.Response.SendChunked = true;
                    ctx.Response.OutputStream.Write(image);
                    ctx.Response.Close();
                }
            });
            DownloadItem downloaded = null;
            MessagingCenter.Subscribe<DownloadItem>(this, MiniPOS.AppSettings.Settings.ImageDownloadCompleted, x => downloaded = x);
            try { await DependencyService.Get<IDownloadImageService>().DownloadImage(url + "p1.png", "p1"); }
            finally { MessagingCenter.Unsubscribe<DownloadItem>(this, MiniPOS.AppSettings.Settings.ImageDownloadCompleted); server.Stop(); }

            // The completion message must carry the requested id and exactly the four bytes that
            // were served.
            Assert.Equal("p1", downloaded?.Id);
            Assert.Equal(image, downloaded.Data);
        }
    }
}
