using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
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
using MiniPOS.Services.Impl;
using MiniPOS.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace MiniPOS.Tests.Sale
{
    [Collection("Backend")]
    public class SaleTests
    {
        const string Pib = "12345678";

        static string StartEfi()
        {
            if (typeof(PosServers.Servers).GetField("_efi", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null)
                return $"http://127.0.0.1:{PosServers.Servers.EfiPort}/fs-v1";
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
            using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return Convert.ToBase64String(cert.Export(X509ContentType.Pkcs12, "pw"));
        }

        static ProductInSaleOrder Line(string id, float price, float qty, float discount = 0) =>
            new ProductInSaleOrder { Id = id, Code = id, Name = "Artikal " + id, UnitId = "kom", Price = price, Quantity = qty, Discount = discount, TaxRate = 21 };

        [Fact]
        public void Bill_discount_and_change_due()
        {
            var vm = new SaleOrderViewModel(null, null, null, null, null, null);
            vm.ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder> { Line("a", 100, 4), Line("b", 50, 2, 10) };
            vm.CalculateTotalMoney();

            vm.PopupDiscountInfo = new PopupDiscountInfo { DiscountType = DiscountType.Percentage, Percentage = 10 };
            vm.ReceivedMoney = 500;
            vm.RecalculateReturnMoney();
            Assert.Equal(490, vm.TotalPrice);
            Assert.Equal(441, vm.FinalPrice, 2);
            Assert.Equal(59, vm.ReturnMoney, 2);

            vm.PopupDiscountInfo = new PopupDiscountInfo { DiscountType = DiscountType.DiscountAmount, DiscountAmount = 40 };
            vm.RecalculateReturnMoney();
            Assert.Equal(450, vm.FinalPrice);
            Assert.Equal(50, vm.ReturnMoney);
        }

        static async Task<(DbContext, SettingsService, FiskalizacijaManager)> Fiscalizing()
        {
            Fiscalization.SERVICE_URL_PRODUCTION = StartEfi();
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("dldpos").FullName;
            var db = new DbContext();
            TestPlatform.Start();
            Xamarin.Essentials.Preferences.Set(nameof(Settings.FiskalizujLokalno), true);

            var settings = new SettingsService(new SettingRepository(db));
            var store = new StoreSettings { TaxNumber = Pib, TcrCode = "cc123cc123", BusinessUnitCode = "bb123bb123", InternalCode = "AB", CompanyName = "Test d.o.o." };
            await settings.InsertSettingAsync(new Setting { Id = "s0", SettingType = (int)SettingType.Store, Data = JsonConvert.SerializeObject(store) });
            var fiscalSettings = new FiscalSettingsRepository(settings);
            await fiscalSettings.Add(new FiscalSettings("bb123bb123", "oo123oo123", "cc123cc123", Pib) { SoftwareCode = "ss123ss123" });
            for (int i = 0; i < 100 && (await fiscalSettings.GetSettings()).Count == 0; i++)
                await Task.Delay(20); // the repository saves in the background
            await new CertificateRepository(settings).Add(new Sertifikat { Pib = Pib, Stamp = true, Password = "pw", Base64 = CertificateBase64() });
            Settings.DefaultSeller = new SellerDto { Pib = Pib, Name = "Test d.o.o.", Address = "Njegoševa 1", Town = "Podgorica" };

            var orderRepository = new OrderRepository(db);
            var fiskalizacija = new FiskalizacijaService(null, new RequestXmlService(), null, NullLogger<Fiskalizacija.Services.FiskalizacijaService>.Instance,
                fiscalSettings, new CertificateRepository(settings), new BillRepostitory(orderRepository), null, new SellerRepository(),
                Options.Create(new FiscalOptions { InternetProbeAddress = "127.0.0.1" }));
            return (db, settings, new FiskalizacijaManager(settings, new OrderService(orderRepository), new OrderDetailService(new OrderDetailRepository(db)),
                new OrderPaymentService(new OrderPaymentRepository(db)), fiskalizacija, new CustomerService(new CustomerRepository(db)),
                new DepositService(new DepositRepository(db)), new SequentialGuidGenerator(), null));
        }

        [Fact]
        public async Task A_cash_and_a_wire_transfer_sale_are_saved_fiscalized_and_numbered_apart()
        {
            var (db, settings, manager) = await Fiscalizing();
            var stock = new StockBalanceRepository(db);
            var orderRepository = new OrderRepository(db);
            var products = new ProductService(new ProductRepository(db), orderRepository, new OrderDetailRepository(db),
                new PurchaseOrderRepository(db), new PurchaseOrderDetailRepository(db), stock, new CategoryRepository(db),
                new UnitRepository(db), new SupplierRepository(db), new CustomerRepository(db), new SettingRepository(db));
            await products.InsertProductAsync(new Product { Id = "a", Code = "a", Name = "Kafa", UnitId = "kom", Price = 1.5f, TaxRate = 21 });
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

            await Sell(PaymentMethodEnum.Cash);
            await Sell(PaymentMethodEnum.Transaction);

            Assert.Empty(TestPlatform.Alerts);
            var saved = await orders.GetOrderListByPeriodAsync(DateTime.Today, DateTime.Today.AddDays(1));
            var cash = saved.Single(x => x.Cash);
            var transfer = saved.Single(x => !x.Cash);
            Assert.Equal(1, cash.Broj);
            Assert.False(string.IsNullOrEmpty(cash.Jikr));
            Assert.Equal(1, transfer.BrojNoCash);
            Assert.Equal($"AB-R0001/{DateTime.Now:yy}", transfer.Notes);
            Assert.Equal(6, (await products.GetStockBalanceByProduct("a", "kom")).Quantity);
        }

        [Fact]
        public async Task A_cash_in_deposit_is_fiscalized_and_saved_with_its_code()
        {
            var (db, settings, manager) = await Fiscalizing();
            var vm = new AddDepositViewModel(manager, settings);
            await vm.InitializeAsync(null);
            vm.PopupDepositInfo.Amount = 250;
            await vm.OkCommandAsync();

            var deposit = (await new DepositRepository(db).GetAsync(x => x.TCRCode == "cc123cc123")).Single();
            Assert.Equal(250, deposit.CashAmt);
            Assert.Equal(CashDepositOperationType.CashIn, deposit.Operation);
            Assert.False(string.IsNullOrEmpty(deposit.Description));
        }
    }
}
