/*
 * Drives the app's sync, login and registration code against the local servers that the static
 * constructor in BackendTests.cs starts. Device gives each test a fresh database in a new temp
 * folder, seeded with a store setting, and hands back a SyncDataManager built on it. Finished runs
 * a view model command and waits for the async void work it starts, so assertions never run while
 * that work is still going. The tests share static state (DbContext.LocalFilePath, Preferences,
 * GlobalSettings and TestPlatform's alerts), so they rely on the collection's serial order.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using DataModel;
using DataModel.DTO.Sync;
using DataModel.Enums;
using Fiskalizacija.Data;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository.Impl;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using MiniPOS.Tests.Sale;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using PosServers;
using Xamarin.Essentials;
using Xunit;

namespace MiniPOS.Tests.Backend
{
    public partial class BackendTests
    {
        /// <summary>
        /// Builds one device: an empty database, a single store setting row, a last-sync time ten
        /// years back and a SyncDataManager wired to the given services.
        /// </summary>
        static async Task<(DbContext, SyncDataManager)> Device(AuthenticationService auth, MiniPosService miniPos, StoreSettings store)
        {
            // LocalFilePath is static, so this also redirects every later DbContext until another
            // test sets it again.
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("device").FullName;
            var db = new DbContext();
            var settings = new SettingsService(new SettingRepository(db));
            // The store setting lives as JSON inside a Setting row typed StoreSetting; the tests
            // below read it back the same way.
            await settings.InsertSettingAsync(new Setting { Id = Generator.GenerateKey(), SettingType = (int)SettingType.StoreSetting, Data = JsonConvert.SerializeObject(store) });
            // Preferences is process-wide, so this also overwrites whatever last-sync time an
            // earlier test left behind.
            Preferences.Set(SystemConstant.LastedSyncKey, DateTime.Now.AddYears(-10));
            var mapper = new MapperConfiguration(cfg => cfg.AddProfile(new Automap.AutomapperProfilePos())).CreateMapper();
            return (db, new SyncDataManager(miniPos, db, settings, auth, mapper));
        }

        /// <summary>Runs a view model's command; the task ends when the command's async work has ended.</summary>
        internal sealed class Finished : SynchronizationContext
        {
            /// <summary>
            /// Counts async void operations that have started but not finished; an async void
            /// method calls OperationStarted on the context it captures when it begins and
            /// OperationCompleted when it ends.
            /// </summary>
            int running;
            /// <summary>
            /// Completes when the count returns to zero, or faults with the first exception that a
            /// posted callback throws.
            /// </summary>
            readonly TaskCompletionSource done = new TaskCompletionSource();
            public override void OperationStarted() => Interlocked.Increment(ref running);
            /// <summary>
            /// Example: Execute starts one async void handler, so running goes 0 to 1; if that
            /// handler starts a nested async void call the count goes to 2, and done is set only
            /// when both have finished and it is back at 0. A command that starts no async void
            /// work never moves the count, so its task ends only at the timeout.
            /// </summary>
            public override void OperationCompleted() { if (Interlocked.Decrement(ref running) == 0) done.TrySetResult(); }
            /// <summary>
            /// An async void method rethrows its exception by posting it to the captured context,
            /// so catching here turns that exception into a failed test instead of a crash; the
            /// callback itself runs on the thread pool through the base Post.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => base.Post(_ => { try { d(state); } catch (Exception e) { done.TrySetException(e); } }, null);

            /// <summary>
            /// The context is installed only around Execute, because async void methods capture it
            /// when they start; restoring it in finally keeps the test's own awaits off it.
            /// </summary>
            public static Task Run(ICommand command, object parameter = null)
            {
                var outer = Current;
                var context = new Finished();
                SetSynchronizationContext(context);
                try { command.Execute(parameter); }
                finally { SetSynchronizationContext(outer); }
                // Gives the command 30 seconds; after that the returned task fails with a
                // TimeoutException.
                return context.done.Task.WaitAsync(TimeSpan.FromSeconds(30));
            }
        }

        [Fact]
        public async Task A_new_device_logs_in_registers_and_syncs_through_its_view_models()
        {
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("device").FullName;
            TestPlatform.Start();
            // Clears any user left by another test, so the failed sign-in below can be checked
            // against null.
            GlobalSettings.User = null;
            Preferences.Set(SystemConstant.LastedSyncKey, DateTime.Now.AddYears(-10));

            var tenant = ViewModelLocator.Resolve<ServerTenantViewModel>();
            (tenant.Server, tenant.ServerAuth, tenant.Pretplata, tenant.Pib, tenant.Demo) = (Url, Url, Servers.SeedTenant, Servers.SeedPib, false);
            await Finished.Run(tenant.ChangeTenantCommand);
            var login = ViewModelLocator.Resolve<LoginViewModel>();
            login.UserName.Value = Servers.SeedUser;
            login.Password.Value = "wrong";
            await Finished.Run(login.SignInCommand);
            // The wrong password must raise exactly one alert with this text and must leave no
            // user signed in.
            Assert.Contains("Invalid username or password", Assert.Single(TestPlatform.Alerts));
            Assert.Null(GlobalSettings.User);
            login.Password.Value = Servers.SeedPassword;
            await Finished.Run(login.SignInCommand);
            Assert.True(ViewModelLocator.Resolve<IAuthenticationService>().IsAuthenticated);
            Assert.Equal(Servers.SeedUser, GlobalSettings.User.Name);

            var register = ViewModelLocator.Resolve<RegistracijaViewModel>();
            register.Pib = Servers.SeedPib;
            // Run twice, so the store setting checked below has to come out right after a repeated
            // fetch as well.
            await Finished.Run(register.GetTcrSettingCommand);
            await Finished.Run(register.GetTcrSettingCommand);
            var row = await ViewModelLocator.Resolve<ISettingsService>().GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            var store = JsonConvert.DeserializeObject<StoreSettings>(row.Data);
            // One tuple assert compares the PIB, business unit, internal code and TCR code in one
            // step.
            Assert.Equal((Servers.SeedPib, Servers.SeedBusinessUnit, "K01", register.TcrCode), (store.TaxNumber, store.BusinessUnitCode, store.InternalCode, store.TcrCode));
            Assert.NotNull(await ViewModelLocator.Resolve<IFiscalSettingsRepository>().GetByTcr(Servers.SeedPib, store.TcrCode));
            var cert = await ViewModelLocator.Resolve<ICertificateRepository>().GetSertifikat(Servers.SeedPib, false);
            // The certificate is stored as base64 PKCS#12 bytes plus a password; loading it must
            // yield a private key.
            using (var x509 = new X509Certificate2(Convert.FromBase64String(cert.Base64), cert.Password))
                Assert.True(x509.HasPrivateKey);

            await Finished.Run(ViewModelLocator.Resolve<SyncViewModel>().SyncCommand);
            var db = ViewModelLocator.Resolve<DbContext>();
            // The expected counts of 4 products and 3 taxes, and the single operator, are the data
            // that the first sync pulls onto the empty device.
            Assert.Equal(4, await db.Set<Product>().CountAsync());
            Assert.Equal(3, await db.Set<Tax>().CountAsync());
            Assert.Equal(store.OperaterCode, (await db.Set<Operater>().ToListAsync()).Single().OperaterCode);
            // Alerts still hold only the wrong-password alert, so registration and sync raised no
            // further alert.
            Assert.Single(TestPlatform.Alerts);

            (register.Demo, register.InternalCode) = (true, "K02"); // a demo register, for which the subscription has no operator
            await Finished.Run(register.RegisterTcrCommand);
            row = await ViewModelLocator.Resolve<ISettingsService>().GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            store = JsonConvert.DeserializeObject<StoreSettings>(row.Data);
            // After the demo register K02 is registered, the store setting carries its new TCR
            // code, Demo set to true and no operator code.
            Assert.Equal((register.TcrCode, true, null), (store.TcrCode, store.Demo, store.OperaterCode));
        }

        [Fact]
        public async Task The_drawer_greys_out_the_settings_for_a_user_neither_admin_nor_manager()
        {
            TestPlatform.Start();
            // Loads App's XAML onto the current application, so the resources that MasterView's
            // XAML uses are there.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Xamarin.Forms.Application.Current, typeof(App));
            // The user's only role is blagajnik, which is neither admin nor manager.
            GlobalSettings.User = new MiniPOS.Models.User { Name = "Ana", Roles = new[] { "blagajnik" } };
            try
            {
                var master = new MiniPOS.Views.MasterView();
                var settings = master.menuList.Single(x => x.Title == AppResources.SettingsTitle);
                // Creates one drawer row from the list's ItemTemplate and binds it to the settings
                // item, so the row's IsEnabled follows that item through the template's bindings.
                var row = (Xamarin.Forms.View)((Syncfusion.ListView.XForms.SfListView)master.FindByName("navigationDrawerList")).ItemTemplate.CreateContent();
                row.BindingContext = settings;
                ((Xamarin.Forms.IPageController)master).SendAppearing();
                // Polls for up to 250 × 20 ms = 5 s until the appearing logic turns the item's
                // Enabled off.
                for (int i = 0; i < 250 && settings.Enabled; i++)
                    await Task.Delay(20);
                Assert.False(row.IsEnabled);
            }
            finally { GlobalSettings.User = null; }
        }

        [Fact]
        public async Task The_sale_screen_refresh_shows_the_products_its_sync_brings()
        {
            var auth = await SignIn(Servers.SeedTenant, Servers.SeedPib, false, Servers.SeedUser, Servers.SeedPassword);
            var (db, sync) = await Device(auth, new MiniPosService(new RequestService(), new Dialogs()), new StoreSettings { TaxNumber = Servers.SeedPib, BusinessUnitCode = Servers.SeedBusinessUnit });
            TestPlatform.Start();
            // Only the product repository, the settings service and the sync manager are given;
            // the preset empty ProductInSaleOrders collection stands in for a sale with no lines.
            var vm = new MainViewModel(SaleTests.Products(db), null, new SettingsService(new SettingRepository(db)), null, null, null, sync)
            { ProductInSaleOrders = new ObservableCollection<MiniPOS.Models.ProductInSaleOrder>() };
            await Finished.Run(vm.RefreshCommand);
            Assert.NotEmpty(vm.Products);
        }

        [Fact]
        public async Task A_push_deletes_the_removed_ids_on_both_sides()
        {
            var auth = await SignIn(Servers.SeedTenant, Servers.SeedPib, false, Servers.SeedUser, Servers.SeedPassword);
            var miniPos = new MiniPosService(new RequestService(), new Dialogs());
            var (db, sync) = await Device(auth, miniPos, new StoreSettings { TaxNumber = Servers.SeedPib, BusinessUnitCode = Servers.SeedBusinessUnit });
            // The first sync fills the empty device, which is how the category Hrana gets into the
            // local table.
            await sync.MakeSynchronize();
            var category = await db.Set<Category>().Where(x => x.Name == "Hrana").FirstAsync();

            // The category is flagged deleted with a fresh UpdatedDate and saved straight to the
            // database, so the next sync sees it as a local change.
            category.Deleted = 1;
            category.UpdatedDate = DateTimeHelpers.GetDate();
            await db.Database.UpdateAsync(category);
            await Task.Delay(100);
            await sync.MakeSynchronize();

            // After the push the row is gone from the device entirely, not merely left flagged as
            // deleted.
            Assert.Equal(0, await db.Set<Category>().Where(x => x.Id == category.Id).CountAsync());
            // A pull of the changes from the last minute must list the id among the removed ids
            // and must not list it among the updates.
            var pulled = await miniPos.GetSyncData(new SynchronizeObjectParams { SyncDate = DateTime.Now.AddMinutes(-1), Pib = Servers.SeedPib, TenantId = GlobalSettings.Sesija.Tenant.Id });
            Assert.Contains(category.Id, pulled.Categories.RemovedIds);
            Assert.DoesNotContain(pulled.Categories.ObjectsToBeUpdated, x => x.Id == category.Id);
        }

        [Fact]
        public async Task A_sync_pulls_what_another_register_pushed_since_the_last_sync_and_a_pull_without_a_date_keeps_the_PIB()
        {
            var auth = await SignIn(Servers.SeedTenant, Servers.SeedPib, false, Servers.SeedUser, Servers.SeedPassword);
            var miniPos = new MiniPosService(new RequestService(), new Dialogs());
            var (db, sync) = await Device(auth, miniPos, new StoreSettings { TaxNumber = Servers.SeedPib, BusinessUnitCode = Servers.SeedBusinessUnit });
            await sync.MakeSynchronize();
            var key = Guid.NewGuid().ToString("N");
            // Plays another register: it pushes a category for the seed PIB and, under the same
            // key, a deposit for a different PIB.
            await miniPos.PushData(new SynchronizeObjectResult
            {
                SyncParams = new SynchronizeObjectParams { SyncDate = DateTime.Now, Pib = Servers.SeedPib, TenantId = GlobalSettings.Sesija.Tenant.Id },
                Categories = new SynchronizeCategory { ObjectsToBeUpdated = new() { new DataModel.DTO.Apis.CategoryDto { Id = key, Name = "Druga kasa" } } },
                Deposits = new SynchronizeDeposit { ObjectsToBeUpdated = new() { new DataModel.DTO.Apis.DepositDto { Id = key, Pib = "99999999", Amount = 10 } } }
            });
            await Task.Delay(1100);
            // Touches one unit, so the device also has a local change to push in the second sync.
            var unit = await db.Set<Unit>().FirstAsync();
            unit.UpdatedDate = DateTimeHelpers.GetDate();
            await db.Database.UpdateAsync(unit);
            await sync.MakeSynchronize();

            Assert.Equal(1, await db.Set<Category>().Where(x => x.Id == key).CountAsync());
            // A pull with no SyncDate must still filter by PIB: the category comes back, and the
            // deposit pushed for PIB 99999999 does not.
            var pulled = await miniPos.GetSyncData(new SynchronizeObjectParams { Pib = Servers.SeedPib, TenantId = GlobalSettings.Sesija.Tenant.Id });
            Assert.Contains(pulled.Categories.ObjectsToBeUpdated, x => x.Id == key);
            Assert.DoesNotContain(pulled.Deposits.ObjectsToBeUpdated, x => x.Id == key);
        }
    }
}
