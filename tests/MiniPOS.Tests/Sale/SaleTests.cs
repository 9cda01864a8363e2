/*
 * Tests the sale screen's arithmetic, popups and view-model rules, as well as sales saved and
 * fiscalized against a locally started fiscalization server. Fiscalizing is the shared setup, also
 * used by ReceiptTests. It starts or reuses that server, opens a new temporary database, and
 * stores store, register, certificate and seller settings under one tax number before building the
 * FiskalizacijaManager. Raised runs private UI event handlers found by reflection and returns what
 * an async void handler threw. Tests that change shared settings, popups or stock either use fresh
 * ids or put the state back before asserting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using DataModel;
using DataModel.Enums;
using Fiskalizacija.Efi;
using Fiskalizacija.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository.FiscalImpl;
using MiniPOS.Infrastructure.Repository.Impl;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Base;
using MiniPOS.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;
using Xunit;
using Finished = MiniPOS.Tests.Backend.BackendTests.Finished;

namespace MiniPOS.Tests.Sale
{
    [Collection("Backend")]
    public class SaleTests
    {
        /// <summary>
        /// One tax number is used for the store, the register, the certificate subject and the
        /// seller, so they all match.
        /// </summary>
        const string Pib = "12345678";

        static string StartEfi()
        {
            // The server is static to the process: if its private _efi field is already set, an
            // earlier test started it and its port is reused.
            if (typeof(PosServers.Servers).GetField("_efi", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null)
                return $"http://127.0.0.1:{PosServers.Servers.EfiPort}/fs-v1";
            // Takes a free port from the OS and releases it for the server, then gives the server
            // a data directory of its own.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            PosServers.Servers.EfiPort = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            PosServers.Servers.DataDir = Path.Combine(Path.GetTempPath(), "efi-" + Guid.NewGuid());
            typeof(PosServers.Servers).GetMethod("StartEfi", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            return $"http://127.0.0.1:{PosServers.Servers.EfiPort}/fs-v1";
        }

        static string CertificateBase64()
        {
            using var rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=Test d.o.o., SERIALNUMBER=" + Pib + ", C=ME", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Valid from a day back to a year ahead, so the current time falls inside the range;
            // exported as PKCS#12 under the same password the Sertifikat record below stores.
            using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return Convert.ToBase64String(cert.Export(X509ContentType.Pkcs12, "pw"));
        }

        /// <summary>Runs an async void handler; the exception it ends with before it first waits, else null.</summary>
        static Exception Raised(Action handler)
        {
            // Swaps in Caught for the call: an async void method posts its exception to the
            // current context instead of throwing it, and Caught runs the callback at once and
            // keeps the exception. The outer context is restored even if the handler throws
            // synchronously.
            var outer = SynchronizationContext.Current;
            var caught = new Caught();
            SynchronizationContext.SetSynchronizationContext(caught);
            try { handler(); }
            finally { SynchronizationContext.SetSynchronizationContext(outer); }
            return caught.Error;
        }

        sealed class Caught : SynchronizationContext
        {
            public Exception Error;
            /// <summary>
            /// Runs posted work inline; a later failure overwrites an earlier one.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { try { d(state); } catch (Exception e) { Error = e; } }
        }

        /// <summary>
        /// Every line has a code equal to its id, the "kom" unit and a 21 % tax rate; the discount
        /// acts as a percentage, as the totals below show.
        /// </summary>
        internal static ProductInSaleOrder Line(string id, float price, float qty, float discount = 0) =>
            new ProductInSaleOrder { Id = id, Code = id, Name = "Artikal " + id, UnitId = "kom", Price = price, Quantity = qty, Discount = discount, TaxRate = 21 };

        [Fact]
        public void Bill_discount_and_change_due()
        {
            // All services are null, so the totals are computed from the lines alone.
            var vm = new SaleOrderViewModel(null, null, null, null, null, null);
            // 4 × 100 = 400 from a, and 2 × 50 less 10 % = 90 from b, for a total of 490.
            vm.ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder> { Line("a", 100, 4), Line("b", 50, 2, 10) };
            vm.CalculateTotalMoney();

            // 10 % off 490 gives 441, and 500 received gives 59 back; the cash discount of 40
            // below gives 450 and 50 back instead.
            vm.PopupDiscountInfo = new PopupDiscountInfo { DiscountType = DiscountType.Percentage, Percentage = 10 };
            vm.ReceivedMoney = 500;
            vm.RecalculateReturnMoney();
            Assert.Equal(490, vm.TotalPrice);
            Assert.Equal(441, vm.FinalPrice, 2);
            Assert.Equal(59, vm.ReturnMoney, 2);

            vm.PopupDiscountInfo = new PopupDiscountInfo { DiscountType = DiscountType.Cash, DiscountAmount = 40 };
            vm.RecalculateReturnMoney();
            Assert.Equal(450, vm.FinalPrice);
            Assert.Equal(50, vm.ReturnMoney);
        }

        [Fact]
        public async Task Removing_a_line_leaves_the_discounted_total_of_the_rest_in_the_summary()
        {
            TestPlatform.Start();
            var vm = ViewModelLocator.Resolve<MainViewModel>();
            (vm.ProductInSaleOrders, vm.ItemIndex) = (new ObservableCollection<ProductInSaleOrder> { Line("a", 100, 1, 50), Line("b", 10, 2) }, 1);
            await Finished.Run(vm.DeleteItemInSaleOrderCommand);
            Assert.Equal(string.Format(AppResources.ItemAdded, 1, 50f.FormatPrice()), vm.ProductInSaleOrderSummary);
        }

        [Fact]
        public void A_deselected_product_tile_opens_nothing()
        {
            TestPlatform.Start();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            var changed = typeof(MainView).GetMethod("ProductList_SelectionChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            // The event args carry no added items and one removed item, as when a tile is
            // deselected.
            var deselected = new Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs(new List<object>(), new List<object> { new Product() });
            var view = new MainView();
            // The page's view model hears the later tests' bills, as an initialized one does.
            ((MainViewModel)view.BindingContext).ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder>();
            // Null means the handler threw nothing, not even from an async void body.
            Assert.Null(Raised(() => changed.Invoke(view, new object[] { null, deselected })));
        }

        internal static async Task<(DbContext, SettingsService, FiskalizacijaManager)> Fiscalizing()
        {
            // Points the production URL at the local server; the manager is then built over
            // repositories of the new database.
            Fiscalization.SERVICE_URL_PRODUCTION = StartEfi();
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("dldpos").FullName;
            var db = new DbContext();
            TestPlatform.Start();
            Xamarin.Essentials.Preferences.Set(nameof(Settings.FiskalizujLokalno), true);

            var settings = new SettingsService(new SettingRepository(db));
            // The business unit and register codes recur in the fiscal settings, the stored orders
            // and the file names the receipt tests check.
            var store = new StoreSettings { TaxNumber = Pib, TcrCode = "cc123cc123", BusinessUnitCode = "bb123bb123", InternalCode = "AB", CompanyName = "Test d.o.o." };
            await settings.InsertSettingAsync(new Setting { Id = "s0", SettingType = (int)SettingType.StoreSetting, Data = JsonConvert.SerializeObject(store) });
            var fiscalSettings = new FiscalSettingsRepository(settings);
            await fiscalSettings.Add(new FiscalSettings("bb123bb123", "oo123oo123", "cc123cc123", Pib) { SoftwareCode = "ss123ss123" });
            for (int i = 0; i < 100 && (await fiscalSettings.GetSettings()).Count == 0; i++)
                await Task.Delay(20); // the repository saves in the background
            await new CertificateRepository(settings).Add(new Sertifikat { Pib = Pib, Stamp = true, Password = "pw", Base64 = CertificateBase64() });
            // Sets a static default seller with the same tax number.
            Settings.DefaultSeller = new SellerDto { Pib = Pib, Name = "Test d.o.o.", Address = "Njegoševa 1", Town = "Podgorica" };

            var orderRepository = new OrderRepository(db);
            var fiskalizacija = new FiskalizacijaService(null, new RequestXmlService(), null, NullLogger<Fiskalizacija.Services.FiskalizacijaService>.Instance,
                fiscalSettings, new CertificateRepository(settings), new BillRepostitory(orderRepository), null, new SellerRepository(),
                Options.Create(new FiscalOptions { InternetProbeAddress = "127.0.0.1" }));
            return (db, settings, new FiskalizacijaManager(settings, new OrderService(orderRepository), new OrderDetailService(new OrderDetailRepository(db)),
                new OrderPaymentService(new OrderPaymentRepository(db)), fiskalizacija, new CustomerService(new CustomerRepository(db)),
                new DepositService(new DepositRepository(db)), new SequentialGuidGenerator(), null));
        }

        /// <summary>
        /// Builds a product service whose repositories all work on the given database.
        /// </summary>
        internal static ProductService Products(DbContext db) =>
            new ProductService(new ProductRepository(db), new OrderRepository(db), new OrderDetailRepository(db),
                new PurchaseOrderRepository(db), new PurchaseOrderDetailRepository(db), new StockBalanceRepository(db), new CategoryRepository(db),
                new UnitRepository(db), new SupplierRepository(db), new CustomerRepository(db), new SettingRepository(db));

        [Fact]
        public async Task The_same_product_adds_to_its_line_and_with_the_stock_rule_on_no_more_than_the_stock_is_sold()
        {
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("dldpos").FullName;
            var db = new DbContext();
            TestPlatform.Start();
            var products = Products(db);
            // b has no stock and c has one unit; a has no stock row at all.
            await products.UpdateStockBalanceAsync(new()
            {
                new StockBalanceItem { Id = "i0", ProductId = "b", UnitId = "kom", Quantity = 0, UpdateType = UpdateType.Increase },
                new StockBalanceItem { Id = "i1", ProductId = "c", UnitId = "kom", Quantity = 1, UpdateType = UpdateType.Increase },
            });
            var vm = new MainViewModel(products, null, new SettingsService(new SettingRepository(db)), null, null, null, null)
            { ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder>() };
            // Builds tiles priced at 2 with the "kom" unit attached, as AddProductToSaleOrders
            // receives them.
            Product P(string id) => new Product { Id = id, Code = id, Name = id, UnitId = "kom", Unit = new Unit { Name = "kom" }, Price = 2 };

            // With the default settings, adding a twice raises its line to quantity 2 instead of
            // adding a second line.
            await vm.AddProductToSaleOrders(P("a"));
            await vm.AddProductToSaleOrders(P("a"));
            Assert.Equal(2, vm.ProductInSaleOrders.Single().Quantity);

            // The settings property is private, so the stock rule is switched on by reflection.
            typeof(MainViewModel).GetProperty("ApplicationSettings", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, new ApplicationSettings { IsPreventSellWhenNegative = true });
            // b, with no stock, is refused; c is added once, and its second add, which would need
            // 2 of 1, is refused.
            await vm.AddProductToSaleOrders(P("b"));
            await vm.AddProductToSaleOrders(P("c"));
            await vm.AddProductToSaleOrders(P("c"));
            Assert.Equal(new[] { "a", "c" }, vm.ProductInSaleOrders.Select(x => x.Code));
            Assert.Equal(1, vm.ProductInSaleOrders[1].Quantity);
        }

        [Fact]
        public async Task A_bill_discount_over_100_percent_or_over_the_total_keeps_the_popup_open()
        {
            TestPlatform.Start();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            var navigation = ViewModelLocator.Resolve<INavigationService>();
            var ok = typeof(PopupDiscountView).GetMethod("Handle_Clicked", BindingFlags.NonPublic | BindingFlags.Instance);

            async Task<bool> Closes(DiscountType type, string typed)
            {
                // TotalMoney of 200 is the bill that the cash discount is checked against.
                var bill = new PopupDiscountInfo { DiscountType = type, TotalMoney = 200 };
                var page = await navigation.NavigateToPopupAsync<PopupDiscountViewModel>(bill);
                page.FindByName<SfNumericTextBox>(type == DiscountType.Percentage ? "numPercentage" : "numMoney").Text = typed;
                // OK is clicked by invoking the private handler; a refused value must leave the
                // popup on the stack.
                Assert.Null(Raised(() => ok.Invoke(page, new object[] { null, EventArgs.Empty })));
                var open = PopupNavigation.Instance.PopupStack.Contains(page);
                if (open)
                {
                    await PopupNavigation.Instance.RemovePageAsync(page);
                    // A refused discount must not be written into the bill info.
                    Assert.Equal((0f, 0f), (bill.Percentage, bill.DiscountAmount));
                }
                return !open;
            }

            // 101 % and 201 over a 200 bill are refused, while exactly 100 % and exactly the total
            // pass; 3000000000, which is also beyond int.MaxValue, must be refused as well.
            Assert.False(await Closes(DiscountType.Percentage, "101"));
            Assert.True(await Closes(DiscountType.Percentage, "100"));
            Assert.False(await Closes(DiscountType.Cash, "201"));
            Assert.True(await Closes(DiscountType.Cash, "200"));
            Assert.False(await Closes(DiscountType.Cash, "3000000000"));
        }

        [Fact]
        public async Task The_sale_popups_show_the_stock_from_their_first_opening_and_put_back_a_quantity_above_it()
        {
            TestPlatform.Start();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            // A new product id each run, so stock left by other tests sharing the resolved
            // services does not add to the 3.
            var id = Guid.NewGuid().ToString("N");
            await ViewModelLocator.Resolve<IProductService>().UpdateStockBalanceAsync(new() { new StockBalanceItem { Id = id, ProductId = id, UnitId = "kom", Quantity = 3, UpdateType = UpdateType.Increase } });
            var settings = ViewModelLocator.Resolve<ApplicationSettingViewModel>();
            await settings.InitializeAsync(null);
            (settings.IsPreventSellWhenNegative, settings.IsDisplayStockBalanceQty, settings.IsEnableStaffCannotAdjustSalePrice) = (true, true, true);
            await Finished.Run(settings.SaveCommand);
            var navigation = ViewModelLocator.Resolve<INavigationService>();
            T Field<T>(object page, string name) => (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

            var add = (PopupAddSaleItemView)await navigation.NavigateToPopupAsync<PopupAddSaleItemViewModel>(Line(id, 2, 1));
            var update = (PopupUpdateItemInSaleOrderView)await navigation.NavigateToPopupAsync<PopupUpdateItemInSaleOrderViewModel>(Line(id, 2, 1));
            var typed = new List<object>();
            foreach (var popup in new Rg.Plugins.Popup.Pages.PopupPage[] { add, update })
            {
                var quantity = Field<Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown>(popup, "QuantityNumericUpDown");
                // 5 is typed inside a command run and then Value is read; with 3 in stock it must
                // fall back to 1.
                await Finished.Run(new Command(() => quantity.Text = "5"));
                typed.Add(quantity.Value);
                await PopupNavigation.Instance.RemovePageAsync(popup);
            }
            // The state is captured first so the settings can be put back before any assertion
            // fails and leaves them on for other tests.
            var shown = (add.Context.ShowStockBalance, add.Context.StockBalanceQty, update.Context.ShowStockBalance, update.Context.StockBalanceQty,
                Field<VisualElement>(update, "NumericTextBoxPrice").IsEnabled, typed[0], typed[1]);

            (settings.IsPreventSellWhenNegative, settings.IsDisplayStockBalanceQty, settings.IsEnableStaffCannotAdjustSalePrice) = (false, false, false);
            await Finished.Run(settings.SaveCommand);
            // Both popups show stock 3, the price box is enabled, and both quantities return to 1.
            Assert.Equal((true, 3f, true, 3f, true, (object)1f, (object)1f), shown);
        }

        [Fact]
        public async Task Back_closes_the_top_popup_only()
        {
            TestPlatform.Start();
            var under = new PopupPage();
            await PopupNavigation.Instance.PushAsync(under);
            await PopupNavigation.Instance.PushAsync(new PopupPage());
            try
            {
                // Back on the activity must pop only the upper popup.
                new MiniPOS.Droid.MainActivity().OnBackPressed();
                Assert.Same(under, Assert.Single(PopupNavigation.Instance.PopupStack));
            }
            finally
            {
                // Empties the popup stack whatever the outcome, since that stack is shared with
                // other tests.
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();
            }
        }

        [Fact]
        public async Task A_line_discount_above_99_percent_is_cut_to_99()
        {
            TestPlatform.Start();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            var line = Line("a", 10, 1);
            var page = await ViewModelLocator.Resolve<INavigationService>().NavigateToPopupAsync<PopupUpdateItemInSaleOrderViewModel>(line);
            var discount = (SfNumericTextBox)typeof(PopupUpdateItemInSaleOrderView).GetField("NumericTextBoxDiscount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

            // Typing 150 and then closing the popup is enough for the line to hold 99.
            discount.Text = "150";
            await PopupNavigation.Instance.RemovePageAsync(page);
            Assert.Equal(99, line.Discount);
        }

        [Fact]
        public async Task A_cash_and_a_wire_transfer_sale_are_saved_fiscalized_and_numbered_apart()
        {
            var (db, settings, manager) = await Fiscalizing();
            var orderRepository = new OrderRepository(db);
            // A cash bill from a year ago, numbered 41, on the same register and unit; today's
            // first cash bill must still get number 1.
            await orderRepository.AddAsync(new Order { Id = "lani", TcrCode = "cc123cc123", BusinessUnitCode = "bb123bb123", Cash = true, Broj = 41, OrderDate = DateTimeHelpers.GetDate(DateTime.Now.AddYears(-1)) });
            var products = Products(db);
            await products.InsertProductAsync(new Product { Id = "a", Code = "a", Name = "Kafa", UnitId = "kom", Price = 1.5f, TaxRate = 21 });
            // 10 in stock; the two sales of 2 leave 6.
            await products.UpdateStockBalanceAsync(new() { new StockBalanceItem { Id = "i1", ProductId = "a", UnitId = "kom", Quantity = 10, UpdateType = UpdateType.Increase } });

            var orders = new OrderService(orderRepository);
            var details = new OrderDetailService(new OrderDetailRepository(db));
            var payments = new OrderPaymentService(new OrderPaymentRepository(db));

            async Task Sell(PaymentMethodEnum payment)
            {
                var vm = new SaleOrderViewModel(orders, details, payments, products, settings, manager);
                await vm.InitializeAsync(new OrderInfo
                {
                    ProductInSaleOrder = new ObservableCollection<ProductInSaleOrder> { Line("a", 1.5f, 2) },
                    SelectedOperater = new Operater { OperaterCode = "oo123oo123", Name = "Ana" }
                });
                vm.SelectedPayment = vm.Payments.First(x => x.Id == (int)payment);
                await vm.SaveSaleOrderAsync();
            }

            // One sale paid in cash and one by transfer, each of 2 × 1.5.
            await Sell(PaymentMethodEnum.Cash);
            await Sell(PaymentMethodEnum.Transaction);

            Assert.Empty(TestPlatform.Alerts);
            var saved = await orders.GetOrderListByPeriodAsync(DateTime.Today, DateTime.Today.AddDays(1));
            var cash = saved.Single(x => x.Cash);
            var transfer = saved.Single(x => !x.Cash);
            Assert.Equal(1, cash.Broj);
            Assert.False(string.IsNullOrEmpty(cash.Jikr));
            Assert.Equal(1, transfer.BrojNoCash);
            // The transfer bill has its own counter, 1, and a note built from the internal code
            // AB, that number padded to four digits and the two-digit year.
            Assert.Equal($"AB-R0001/{DateTime.Now:yy}", transfer.Notes);
            Assert.Equal(6, (await products.GetStockBalanceByProduct("a", "kom")).Quantity);
        }

        [Fact]
        public async Task The_protection_code_screen_shows_the_business_unit_and_register_codes()
        {
            var (_, _, manager) = await Fiscalizing();
            // The date, number and amount are set as the screen would set them; the command fills
            // in the codes from the fiscal settings and a 32-character IKOF.
            var vm = new KreirajIkofViewModel(manager) { Datum = new DateTime(2024, 5, 6, 10, 0, 0), BrojRacuna = "1", Iznos = 12.5m };
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            await Finished.Run(vm.KreirajIkofCommand);

            Assert.Equal(("bb123bb123", "cc123cc123", 32), (vm.BusinessUnitCode, vm.TcrCode, vm.Ikof.Length));
            // The code change must be announced through PropertyChanged so the screen shows it.
            Assert.Contains(nameof(vm.BusinessUnitCode), changed);
        }

        [Fact]
        public async Task A_cash_in_deposit_is_fiscalized_and_saved_with_its_code()
        {
            var (db, settings, manager) = await Fiscalizing();
            var deposits = new DepositRepository(db);
            // Another register's deposit on the same day must stay as it is.
            await deposits.AddAsync(new Deposit { Id = "d0", TCRCode = "aa111aa111", CashAmt = 100, Operation = CashDepositOperationType.INITIAL, ChangeDateTime = DateTime.Today.AddSeconds(1) }); // another register's
            var vm = new AddDepositViewModel(manager, settings);
            await vm.InitializeAsync(null);
            vm.PopupDepositInfo.Amount = 250;
            // A cash-in of 250; its code is expected in Description.
            await vm.OkCommandAsync();

            var deposit = (await deposits.GetAsync(x => x.TCRCode == "cc123cc123")).Single();
            Assert.Equal(250, deposit.CashAmt);
            Assert.Equal(CashDepositOperationType.INITIAL, deposit.Operation);
            Assert.False(string.IsNullOrEmpty(deposit.Description));
            Assert.Equal(100, (await deposits.GetAsync(x => x.TCRCode == "aa111aa111")).Single().CashAmt);
        }

        [Fact]
        public async Task A_register_added_after_the_only_one_was_removed_updates_the_one_settings_row()
        {
            var (db, settings, _) = await Fiscalizing();
            var fiscal = new FiscalSettingsRepository(settings);
            var rows = new SettingRepository(db);
            // Polls up to 100 times 20 ms for a fiscalization settings row that matches row.
            async Task Saved(Func<Setting, bool> row)
            {
                for (int i = 0; i < 100 && !(await rows.GetAsync(x => x.SettingType == (int)SettingType.FiscalizationSetting)).Any(row); i++)
                    await Task.Delay(20); // the repository saves in the background
            }

            // Removing the only register writes the row's Data as null; adding one afterwards must
            // update that same row, not add a second.
            await fiscal.RemoveTcr("cc123cc123");
            await Saved(x => x.Data == "null");
            await fiscal.Add(new FiscalSettings("bb123bb123", "oo123oo123", "dd456dd456", Pib));
            await Saved(x => x.Data.Contains("dd456dd456"));
            Assert.Single(await rows.GetAsync(x => x.SettingType == (int)SettingType.FiscalizationSetting));
        }

        [Fact]
        public void A_cash_in_over_1000_is_refused_and_a_withdrawal_up_to_10000_goes_on()
        {
            TestPlatform.Start();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App)); // the styles and sizes
            // The manager and settings are null, so a withdrawal that passes the checks ends in
            // the failed-send alert.
            var vm = new AddDepositViewModel(null, null) { IsPlusChecked = true };
            var view = new MiniPOS.Views.AddDepositView { BindingContext = vm };
            var amount = view.FindByName<Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox>("numAmount");
            var ok = typeof(MiniPOS.Views.AddDepositView).GetMethod("Handle_Clicked", BindingFlags.NonPublic | BindingFlags.Instance);

            // 1500 is over the cash-in limit of 1000, so the box turns red and nothing is sent.
            amount.Value = 1500d;
            ok.Invoke(view, new object[] { null, EventArgs.Empty });
            Assert.Equal(Color.FromHex("#FF204F"), amount.BorderColor);
            Assert.Empty(TestPlatform.Alerts);

            // The same 1500 as a withdrawal is within 10000 and goes on to sending.
            vm.IsPlusChecked = false;
            vm.IsMinusChecked = true;
            ok.Invoke(view, new object[] { null, EventArgs.Empty });
            Assert.Contains(TestPlatform.Alerts, x => x.StartsWith("Neispravno slanje depozita")); // no fiscalization service here
        }
    }
}
