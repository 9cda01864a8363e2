/*
 * Runs whole sales through the sale view model against the local fiscalization server and a
 * temporary database. It then follows the saved bills through storno, repeated fiscalizing,
 * offline sending, reprint, PDF export and the day's reports. Shop reuses the fiscalizing setup
 * from SaleTests and adds two products. Printer registers a loopback listener as the network
 * receipt printer, and Printed takes the next job from it as text. Sell returns the one order a
 * sale added, found by comparing today's order ids before and after the sale.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DataModel;
using DataModel.Enums;
using Fiskalizacija.Efi;
using MiniPOS.Entity;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository.Impl;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Reports;
using MiniPOS.Views.Reports;
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;
using Finished = MiniPOS.Tests.Backend.BackendTests.Finished;

namespace MiniPOS.Tests.Sale
{
    [Collection("Backend")]
    public class ReceiptTests
    {
        static ReceiptTests()
        {
            // Points the documents folder at a new temporary directory, where the PDF test later
            // finds its file.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateTempSubdirectory("documents").FullName);
            GlobalSettings.Sesija ??= NorvovikSesija.DemoSesija(); // as App does at its start
        }

        static async Task<(DbContext, SettingsService, FiskalizacijaManager, OrderService)> Shop()
        {
            // Each call gets a new temporary database, so products and orders from other tests are
            // not seen.
            var (db, settings, manager) = await SaleTests.Fiscalizing();
            var products = SaleTests.Products(db);
            await new UnitRepository(db).AddAsync(new Unit { Id = "kom", Name = "kom" });
            await products.InsertProductAsync(new Product { Id = "a", Code = "a", Name = "Kafa", UnitId = "kom", Price = 1.5f, TaxRate = 21 });
            await products.InsertProductAsync(new Product { Id = "b", Code = "b", Name = "Sok", UnitId = "kom", Price = 2.5f, TaxRate = 21 });
            return (db, settings, manager, new OrderService(new OrderRepository(db)));
        }

        /// <summary>A network receipt printer on 127.0.0.1, named by the printer setting; its jobs wait in the backlog.</summary>
        static async Task<TcpListener> Printer(SettingsService settings)
        {
            var printer = new TcpListener(IPAddress.Loopback, 0);
            printer.Start();
            // The setting stores the port as a string; the ephemeral port comes from the started
            // listener.
            var setting = new PrinterSettings { ConnectionType = ConnectionType.Network, IpAddress = "127.0.0.1", Port = ((IPEndPoint)printer.LocalEndpoint).Port.ToString() };
            await settings.InsertSettingAsync(new Setting { Id = "s2", SettingType = (int)SettingType.PrinterSetting, Data = JsonConvert.SerializeObject(setting) });
            return printer;
        }

        static async Task<string> Printed(TcpListener printer)
        {
            // Waits at most 30 s for a job; CopyToAsync reads until the printing side closes the
            // connection. Latin1 maps each byte to one char, so ASCII text in the job can be
            // searched as a string.
            using var job = await printer.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(30));
            var bytes = new MemoryStream();
            await job.GetStream().CopyToAsync(bytes);
            return Encoding.Latin1.GetString(bytes.ToArray());
        }

        static async Task<Order> Sell(DbContext db, SettingsService settings, FiskalizacijaManager manager, PaymentMethodEnum payment, params ProductInSaleOrder[] lines)
        {
            var orders = new OrderService(new OrderRepository(db));
            // Records the ids that exist before the sale so the new order can be picked out
            // afterwards; Single fails if the sale saved none or more than one.
            var before = (await orders.GetOrderListByPeriodAsync(DateTime.Today, DateTime.Today.AddDays(1))).Select(x => x.Id).ToList();
            var vm = new SaleOrderViewModel(orders, new OrderDetailService(new OrderDetailRepository(db)), new OrderPaymentService(new OrderPaymentRepository(db)),
                SaleTests.Products(db), settings, manager);
            await vm.InitializeAsync(new OrderInfo
            {
                ProductInSaleOrder = new ObservableCollection<ProductInSaleOrder>(lines),
                SelectedOperater = new Operater { OperaterCode = "oo123oo123", Name = "Ana" }
            });
            // The payment is found by an id equal to the enum value, so the view model must offer
            // that method.
            vm.SelectedPayment = vm.Payments.First(x => x.Id == (int)payment);
            await vm.SaveSaleOrderAsync();
            return (await orders.GetOrderByPeriodAsync(DateTime.Today, DateTime.Today.AddDays(1))).Single(x => !before.Contains(x.Id));
        }

        [Fact]
        public async Task A_fiscalized_bill_is_voided_once_by_a_negative_fiscalized_storno()
        {
            var (db, settings, manager, orders) = await Shop();
            var printer = await Printer(settings);
            // One line of 2 × 1.5 makes a bill of 3.
            var bill = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 2));
            var vm = new SaleReceiptDetailViewModel(settings, manager);
            await vm.InitializeAsync(bill);

            // Storno prints a slip, marks the original and saves a separate fiscalized order with
            // the negated total, -3.
            await Finished.Run(vm.StornoCommand);
            Assert.Equal(2, TestPlatform.Alerts.Count); // the two confirms
            Assert.Contains("Storno", await Printed(printer));
            Assert.True((await orders.GetAsync(bill.Id)).Stornirano);
            var storno = await orders.GetAsync(vm.Order.Id);
            Assert.NotEqual(bill.Id, storno.Id);
            Assert.Equal(-3, storno.TotalPrice);
            Assert.NotEqual(bill.Ikof, storno.Ikof);
            Assert.False(string.IsNullOrEmpty(storno.Ikof) || string.IsNullOrEmpty(storno.Jikr));

            // Running storno again on the reloaded original must ask nothing and add no order: the
            // alert count stays at 2 and today still holds only the bill and its storno.
            await vm.InitializeAsync(await orders.GetAsync(bill.Id));
            await Finished.Run(vm.StornoCommand);
            Assert.Equal(2, TestPlatform.Alerts.Count);
            Assert.Equal(2, (await orders.GetOrderListByPeriodAsync(DateTime.Today, DateTime.Today.AddDays(1))).Count);
        }

        [Fact]
        public async Task Fiscalizing_a_fiscalized_bill_again_leaves_it_as_stored_and_an_unknown_bill_is_not_found()
        {
            var (db, settings, manager, orders) = await Shop();
            var bill = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 2));

            // -100 comes back for a bill already fiscalized and -200 for an id with no order. The
            // stored bill keeps its total of 3, its tax, number 1 and its JIKR.
            Assert.Equal(-100, (await manager.FiskalizujAsync(bill.Id)).ErrorCode);
            var stored = await orders.GetAsync(bill.Id);
            Assert.Equal((3f, bill.TaxAmount, 1, bill.Jikr), (stored.TotalPrice, stored.TaxAmount, stored.Broj, stored.Jikr));
            Assert.Equal(-200, (await manager.FiskalizujAsync("nema")).ErrorCode);
        }

        [Fact]
        public async Task A_bill_kept_offline_gets_its_jikr_from_the_offline_list()
        {
            var (db, settings, manager, orders) = await Shop();
            var efi = Fiscalization.SERVICE_URL_PRODUCTION;
            // Binds a free port and releases it, so the URL below points where nothing listens;
            // both sales are then saved offline with an IKOF but no JIKR.
            var down = new TcpListener(IPAddress.Loopback, 0);
            down.Start();
            down.Stop();
            Fiscalization.SERVICE_URL_PRODUCTION = $"http://127.0.0.1:{((IPEndPoint)down.LocalEndpoint).Port}/fs-v1";
            var bill = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 2));
            var other = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("b", 2.5f, 1));
            // The URL is restored before the bills are sent, so the sending below reaches the test
            // server.
            Fiscalization.SERVICE_URL_PRODUCTION = efi;
            Assert.True(bill.IsOffLine);
            Assert.False(string.IsNullOrEmpty(bill.Ikof));
            Assert.True(string.IsNullOrEmpty(bill.Jikr));

            // one is sent from its receipt page, which then offers its storno
            var detail = new SaleReceiptDetailViewModel(settings, manager);
            await detail.InitializeAsync(other);
            // Looks buttons up by their text on a page built for the detail view model; duplicate
            // texts would make ToDictionary throw.
            var buttons = ((StackLayout)new SaleReceiptDetailView { BindingContext = detail }.Content).Children.OfType<Button>().ToDictionary(x => x.Text);
            await Finished.Run(detail.FiscalizeCommand);
            Assert.False(string.IsNullOrEmpty(detail.Order.Jikr));
            // The dictionary was taken before sending, so this shows the bound visibility flipped:
            // storno is offered and fiscalizing is not.
            Assert.Equal((true, false), (buttons["Storno"].IsVisible, buttons["Fiskalizuj"].IsVisible));
            TestPlatform.Alerts.Clear(); // its confirm

            var list = new SaleReceiptSummaryViewModel(orders, manager);
            await list.InitializeAsync(null);
            // The offline list holds only the first bill, since the other one was just sent from
            // its page.
            list.ShowOffLineCommand.Execute(null);
            Assert.Equal(bill.Id, Assert.Single(list.Orders).Id);
            // Sending the list empties it; the bill keeps its IKOF, gains a JIKR, and its offline
            // flag is cleared or null.
            await Finished.Run(list.FiscalizeOffLineCommand);

            Assert.Empty(list.Orders);
            var sent = await orders.GetAsync(bill.Id);
            Assert.Equal(bill.Ikof, sent.Ikof);
            Assert.False(string.IsNullOrEmpty(sent.Jikr));
            Assert.False(sent.IsOffLine.GetValueOrDefault());
            Assert.Empty(TestPlatform.Alerts);
        }

        [Fact]
        public async Task A_bill_is_reprinted_as_a_duplicate_and_saved_as_a_pdf_of_its_lines()
        {
            var (db, settings, manager, _) = await Shop();
            var printer = await Printer(settings);
            // Two lines, 2 × 1.5 = 3.00 and 1 × 2.5 = 2.50.
            var bill = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 2), SaleTests.Line("b", 2.5f, 1));
            var vm = new SaleReceiptDetailViewModel(settings, manager);
            await vm.InitializeAsync(bill);

            await Finished.Run(vm.ToolbarPrintCommand);
            var receipt = await Printed(printer);
            Assert.Contains("DUPLIKAT", receipt);
            Assert.Contains(bill.Jikr, receipt);

            await Finished.Run(vm.ToolbarSavePdfCommand);
            // The PDF is named from the bill number and the register code; the raw content stream
            // of its first page is read as Latin1 text.
            var pdf = PdfReader.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), $"Racun_{bill.Broj}_cc123cc123.pdf"), PdfDocumentOpenMode.Import);
            var text = Encoding.Latin1.GetString(pdf.Pages[0].Contents.CreateSingleContent().Stream.UnfilteredValue);
            // Line names the lines "Artikal a" and "Artikal b", yet the PDF must show Kafa and
            // Sok, each followed by its line total; [.,] accepts either decimal separator of the
            // current culture.
            Assert.Matches(@"\(Kafa\) Tj[\s\S]*\(3[.,]00\) Tj[\s\S]*\(Sok\) Tj[\s\S]*\(2[.,]50\) Tj", text);
        }

        [Fact]
        public async Task The_reports_of_a_day_with_two_bills_and_a_storno_net_the_storno_out()
        {
            var (db, settings, manager, orders) = await Shop();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App)); // the summary page's styles
            var kafa = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 2));
            await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("b", 2.5f, 4));
            // Two bills, of 3 and of 2.5 × 4 = 10, then a storno of the 3 bill.
            await manager.StornoAsync(kafa);

            var reports = new ReportsViewModel(orders, new OrderDetailService(new OrderDetailRepository(db)), SaleTests.Products(db));
            var built = new TaskCompletionSource();
            // Subscribes before InitializeAsync because the build runs in the background; the
            // first fall of IsBusy to false ends the wait, and TrySetResult ignores later ones.
            reports.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(reports.IsBusy) && !reports.IsBusy) built.TrySetResult(); };
            await reports.InitializeAsync(null);
            await built.Task.WaitAsync(TimeSpan.FromSeconds(30));
            await reports.LoadTop10ProductByRevenueAsync();
            // Three orders, the two bills and the storno; the money is 3 + 10 − 3 = 10, and Kafa
            // nets 3 − 3 = 0.
            Assert.Equal(3, reports.TotalOrders);
            Assert.Equal(10, reports.TotalSaleOrderMoney);
            Assert.Equal(new[] { ("Sok", 10f), ("Kafa", 0f) }, reports.Top10Products.Select(x => (x.Name, x.Total)));

            await Finished.Run(reports.GotoSummaryReportCommand);
            // The summary page is the top of the navigation stack once the command has finished.
            var summary = (ReportSummaryViewModel)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext;
            // The expected strings are formatted with N2 in the current culture, as the page's
            // text is.
            Assert.Equal((10.ToString("N2"), 0.ToString("N2"), 10.ToString("N2")), (summary.TotalMoneyOnSaleOrderStr, summary.DeductMoneyOnSaleOrderStr, summary.RevenueStr));
        }

        [Fact]
        public async Task The_daily_report_gives_tax_payment_and_deposit_rows_and_its_z_report_is_printed()
        {
            var (db, settings, manager, orders) = await Shop();
            var printer = await Printer(settings);
            await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 2));
            await Sell(db, settings, manager, PaymentMethodEnum.Card, SaleTests.Line("b", 2.5f, 4));
            var deposit = new AddDepositViewModel(manager, settings);
            await deposit.InitializeAsync(null);
            deposit.PopupDepositInfo.Amount = 250;
            await deposit.OkCommandAsync();
            // Takes the deposit slip off the listener, so the next Printed call receives the Z
            // report.
            await Printed(printer); // the deposit slip

            var vm = new DailySaleReportViewModel(null, orders, new DepositService(new DepositRepository(db)), settings);
            await vm.InitializeAsync(DateTime.Today);
            var tax = Assert.Single(vm.ZReportData.TaxReports);
            // One 21 % row over 3 + 10 = 13: base 13 / 1.21 = 10.7438, rounded to 10.74, and tax
            // 13 − 10.74 = 2.26.
            Assert.Equal((21m, 10.74m, 2.26m, 13m), (tax.TaxRate, tax.TaxBase, tax.TaxAmount, tax.TaxTotal));
            Assert.Equal(new[] { ("Gotovina", 3m), ("Kartica", 10m) }, vm.ZReportData.PaymentReports.Select(x => (x.PaymentName, x.Amount)));

            await Finished.Run(vm.PrintZReportCommand);
            var z = await Printed(printer);
            Assert.Contains("DNEVNI IZVJESTAJ", z);
            Assert.Matches(@"Depozit +250[.,]00", z);

            // a bill paid by a voucher of 0,75 with a discount, as it reaches the register's database
            var voucher = await Sell(db, settings, manager, PaymentMethodEnum.Cash, SaleTests.Line("a", 1.5f, 1, 50));
            voucher.Discount = 0.1f;
            await new OrderRepository(db).UpdateAsync(voucher);
            voucher.OrderPayments[0].PaymentType = (int)PaymentMethodEnum.Voucher;
            await new OrderPaymentRepository(db).UpdateAsync(voucher.OrderPayments[0]);
            var payments = new[] { ("Gotovina", 3m, true), ("Kartica", 10m, true), ("Vaucer", 0.75m, true) };
            await vm.InitializeAsync(DateTime.Now); // the whole day, opened at the current moment
            Assert.Equal(payments, vm.ZReportData.PaymentReports.Select(x => (x.PaymentName, x.Amount, x.HasPayment)));
            Assert.True(vm.ZReportData.DiscountReport.HasDiscount);

            // the page's rows show their tax and payment items
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            var page = new DailySaleReportView { BindingContext = vm };
            // Instantiates the list's item template with the item as binding context and returns
            // the texts of the Labels in its Grid.
            string[] Row(string list, object item) => ((Grid)new ContentView { BindingContext = item, Content = (View)page.FindByName<SfListView>(list).ItemTemplate.CreateContent() }.Content)
                .Children.OfType<Label>().Select(x => x.Text).ToArray();
            // The tax total becomes 13 + 0.75 = 13.75, so base 13.75 / 1.21 = 11.36 and tax 2.39;
            // the row's first label is skipped.
            Assert.Equal(new[] { 21m, 11.36m, 2.39m, 13.75m }.Select(x => x.ToString("n2")), Row("listViewTax", vm.ZReportData.TaxReports.Single()).Skip(1));
            Assert.Equal(new[] { "Vaucer", vm.ZReportData.PaymentReports[2].AmountStr }, Row("listViewPayment", vm.ZReportData.PaymentReports[2]));

            // a period picked in its popup is built on the UI thread before the popup's OK is done
            await Finished.Run(vm.PrintPeriodReportCommand); // "Za Period"
            var popup = (PopupSelectDateRangeViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            var ui = Environment.CurrentManagedThreadId;
            var busy = new System.Collections.Generic.List<int>();
            // Records the thread each time IsBusy turns true, to see where and how often the
            // period report is built.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.IsBusy) && vm.IsBusy) busy.Add(Environment.CurrentManagedThreadId); };
            await Finished.Run(popup.OkCommand);
            // The report must be built exactly once, on the test's own thread.
            Assert.Equal(new[] { ui }, busy);
            Assert.True(vm.IsPeriodical && !vm.IsBusy);
            Assert.Equal(payments, vm.ZReportData.PaymentReports.Select(x => (x.PaymentName, x.Amount, x.HasPayment)));
        }
    }
}
