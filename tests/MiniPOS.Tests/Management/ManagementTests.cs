/*
 * Drives the management screens through their view models, pages and navigation service:
 * categories, units and suppliers, products, customers, product tiles, inventory, stock in and
 * purchase lines, settings pages, data export and operator sign-in. Most tests call Screen(),
 * which points the database at a fresh temporary folder, starts the test platform and loads the
 * App XAML before resolving services. The other tests take their database and services from
 * SaleTests.Fiscalizing. Rows carry a random eight-character key so that a test finds only its own
 * rows. Commands are awaited through BackendTests.Finished.Run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DataModel;
using DataModel.Enums;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository.Impl;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using MiniPOS.Tests.Sale;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Base;
using MiniPOS.ViewModels.Managements;
using MiniPOS.Views;
using MiniPOS.Views.Managements;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Finished = MiniPOS.Tests.Backend.BackendTests.Finished;

namespace MiniPOS.Tests.Management
{
    /// <summary>
    /// Tests in the Backend collection run one after another; they share static state such as
    /// DbContext.LocalFilePath, Application.Current and the popup stack.
    /// </summary>
    [Collection("Backend")]
    public class ManagementTests
    {
        static INavigationService Screen()
        {
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("dldpos").FullName;
            TestPlatform.Start();
            // App's XAML is loaded onto Application.Current before any page is shown.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            return ViewModelLocator.Resolve<INavigationService>();
        }

        /// <summary>
        /// This is the page last pushed on the main navigation stack, the one the user would see.
        /// </summary>
        static Page Top => Application.Current.MainPage.Navigation.NavigationStack.Last();

        /// <summary>
        /// Builds a sale line copied from a product, with VAT fixed at 21.
        /// </summary>
        static ProductInSaleOrder Line(Product product, float qty) =>
            new ProductInSaleOrder { Id = product.Id, Code = product.Code, Name = product.Name, UnitId = product.UnitId, Price = product.Price, Quantity = qty, TaxRate = 21 };

        /// <summary>
        /// Saves one sale through SaleOrderViewModel and reads it back as the only order dated
        /// today, so the database must hold no other order for today.
        /// </summary>
        static async Task<Order> Sell(DbContext db, SettingsService settings, FiskalizacijaManager manager, OrderInfo orderInfo)
        {
            var orders = new OrderService(new OrderRepository(db));
            var vm = new SaleOrderViewModel(orders, new OrderDetailService(new OrderDetailRepository(db)),
                new OrderPaymentService(new OrderPaymentRepository(db)), SaleTests.Products(db), settings, manager);
            await vm.InitializeAsync(orderInfo);
            await vm.SaveSaleOrderAsync();
            return (await orders.GetOrderListByPeriodAsync(DateTime.Today, DateTime.Today.AddDays(1))).Single();
        }

        [Fact]
        public async Task Categories_units_and_suppliers_are_added_and_edited()
        {
            var navigation = Screen();
            var key = Guid.NewGuid().ToString("N").Substring(0, 8);

            // The first popup adds a category, and its closing result is passed to the second
            // popup, which renames that same category. That is why a single row with the second
            // name is expected.
            var categoryPopup = (PopupAddCategoryView)await navigation.NavigateToPopupAsync<PopupAddCategoryViewModel>();
            categoryPopup.Context.CategoryName = "Pića " + key;
            await Finished.Run(categoryPopup.Context.Ok_Command);
            categoryPopup = (PopupAddCategoryView)await navigation.NavigateToPopupAsync<PopupAddCategoryViewModel>(await categoryPopup.PageClosedTask);
            categoryPopup.Context.CategoryName = "Sokovi " + key;
            await Finished.Run(categoryPopup.Context.Ok_Command);
            var categories = await ViewModelLocator.Resolve<ICategoryService>().GetAllCategoryAsync(x => x.Name.EndsWith(key));
            Assert.Equal("Sokovi " + key, categories.Single().Name);

            // Units follow the same add-then-edit path, and afterwards no popup may remain open.
            var unitPopup = (PopupAddUnitView)await navigation.NavigateToPopupAsync<PopupAddUnitViewModel>();
            unitPopup.Context.UnitName = "kom " + key;
            await Finished.Run(unitPopup.Context.Ok_Command);
            unitPopup = (PopupAddUnitView)await navigation.NavigateToPopupAsync<PopupAddUnitViewModel>(await unitPopup.PageClosedTask);
            unitPopup.Context.UnitName = "lit " + key;
            await Finished.Run(unitPopup.Context.Ok_Command);
            var units = await ViewModelLocator.Resolve<IUnitService>().GetAllUnitAsync(x => x.Name.EndsWith(key));
            Assert.Equal("lit " + key, units.Single().Name);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            var suppliers = ViewModelLocator.Resolve<ISupplierService>();
            // The supplier is added on one page, then fetched by code and opened again for
            // editing, where only the phone number changes.
            await navigation.NavigateToAsync<AddSupplierViewModel>();
            var supplier = (AddSupplierViewModel)Top.BindingContext;
            (supplier.SupplierName, supplier.SupplierCode) = ("Voćar " + key, key);
            await Finished.Run(supplier.AddSupplier_SaveCommand);
            await navigation.NavigateToAsync<AddSupplierViewModel>(await suppliers.GetSupplierAsync(x => x.Code == key));
            var edit = (AddSupplierViewModel)Top.BindingContext;
            edit.SupplierPhoneNumber = "067 111 222";
            await Finished.Run(edit.AddSupplier_SaveCommand);
            var saved = (await suppliers.GetAllSupplierAsync(x => x.Code == key)).Single();
            Assert.Equal(("Voćar " + key, "067 111 222"), (saved.Name, saved.PhoneNumber));
            // The first page is on top again, so saving the edit closed only the edit page.
            Assert.Same(supplier, Top.BindingContext);
        }

        [Fact]
        public async Task A_product_needs_a_name_code_category_unit_and_VAT_and_is_added_and_edited()
        {
            var navigation = Screen();
            var key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var category = new Category { Id = "c" + key, Name = "Pića" };
            var unit = new Unit { Id = "u" + key, Name = "kom" };
            await ViewModelLocator.Resolve<ICategoryService>().InsertCategoryAsync(category);
            await ViewModelLocator.Resolve<IUnitService>().InsertUnitAsync(unit);
            await ViewModelLocator.Resolve<ITaxService>().InsertTaxAsync(new Tax { Id = "t" + key, Name = "PDV 21", TaxRate = 21 });
            var products = ViewModelLocator.Resolve<IProductService>();

            await navigation.NavigateToAsync<AddProductViewModel>();
            var vm = (AddProductViewModel)Top.BindingContext;
            vm.ProductCode = key;
            // Saving with only a code flags the name as invalid. With a name but no category, unit
            // or VAT, a single alert is shown and nothing is stored.
            await Finished.Run(vm.AddProduct_SaveCommand);
            Assert.True(vm.IsProductNameInValid);
            vm.ProductName = "Sok " + key;
            await Finished.Run(vm.AddProduct_SaveCommand);
            Assert.StartsWith("Unesite šifru, kategoriju", Assert.Single(TestPlatform.Alerts));
            Assert.Null(await products.GetProductAsync(x => x.Code == key));

            // Category and unit are chosen by sending them over MessagingCenter with the Settings
            // keys, and the tax is picked from the page's Taxes list.
            MessagingCenter.Send(category, Settings.SelectedCategoryAddProductView);
            MessagingCenter.Send(unit, Settings.SelectedUnitAddProductView);
            vm.SelectedTax = vm.Taxes.Single(x => x.Id == "t" + key);
            vm.Price = 2.5f;
            await Finished.Run(vm.AddProduct_SaveCommand);
            var product = await products.GetProductAsync(x => x.Code == key);
            Assert.Equal(("Sok " + key, category.Id, unit.Id, 21f, 2.5f), (product.Name, product.CategoryId, product.UnitId, product.TaxRate, product.Price));

            // Opening the page with only the product Id loads the product for editing. The new
            // price is saved while category and tax stay as chosen.
            await navigation.NavigateToAsync<AddProductViewModel>(new ProductItemViewModel { Id = product.Id });
            var edit = (AddProductViewModel)Top.BindingContext;
            edit.Price = 3;
            await Finished.Run(edit.AddProduct_SaveCommand);
            product = await products.GetProductAsync(x => x.Code == key);
            Assert.Equal((3f, category.Id, "t" + key), (product.Price, product.CategoryId, product.TaxId));
            Assert.Same(vm, Top.BindingContext);

            await products.InsertProductAsync(new Product { Id = "b" + key, Code = "EAN" + key, Name = "Voda" });
            // The barcode search takes the code in SearchProductInput.ProductName and finds the
            // product whose Code matches.
            Assert.Equal("b" + key, (await products.SearchProductBarcodeAsync(new SearchProductInput { ProductName = "EAN" + key }))?.Id);
        }

        [Fact]
        public async Task A_customer_is_added_from_the_list_with_a_valid_e_mail_and_a_code_of_its_own()
        {
            Screen();
            var key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var list = new CustomersView();
            // The list's "+" toolbar item opens the add page.
            await Finished.Run(list.ToolbarItems.Single(x => x.Text == "+").Command);
            var add = (AddCustomerViewModel)Top.BindingContext;
            (add.CustomerCode, add.CustomerName, add.CustomerTaxNumber, add.CustomerEmail) = (key, "Kupac Dva", "02999999", "kupac@");
            // "kupac@" has no domain, so the e-mail is flagged. After a valid address the save
            // goes through, and a second save with the same code is refused with the code flagged.
            await Finished.Run(add.AddCustomer_SaveCommand);
            Assert.True(add.IsEmailInValid);
            add.CustomerEmail = "kupac@firma.me";
            await Finished.Run(add.AddCustomer_SaveCommand);
            (add.CustomerCode, add.CustomerName) = (key, "Kupac Tri");
            await Finished.Run(add.AddCustomer_SaveCommand);
            Assert.True(add.IsCustomerCodeInValid);

            // Reloading the list shows the first customer's saved values.
            await list.Context.LoadData();
            var saved = list.Context.Customers.Single(x => x.Code == key);
            Assert.Equal(("Kupac Dva", "02999999", "kupac@firma.me"), (saved.Name, saved.TaxNumber, saved.Email));

            var customers = ViewModelLocator.Resolve<ICustomerService>();
            // Codes are four-digit strings: with next = 3 the rows get "0003", deleted afterwards,
            // and "0004". The code proposed for a new customer must not belong to any customer
            // GetCustomerAsync still finds, so it cannot be "0004".
            var next = int.Parse(await customers.GetNextCustomerCodeAsync());
            var deleted = new Customer { Id = "d" + key, Code = next.ToString("0000"), Name = "Kupac Četiri" };
            await customers.InsertCustomerAsync(deleted);
            await customers.InsertCustomerAsync(new Customer { Id = "e" + key, Code = (next + 1).ToString("0000"), Name = "Kupac Pet" });
            await customers.DeleteCustomerAsync(deleted);
            await Finished.Run(list.ToolbarItems.Single(x => x.Text == "+").Command);
            var code = ((AddCustomerViewModel)Top.BindingContext).CustomerCode;
            Assert.Null(await customers.GetCustomerAsync(x => x.Code == code));
        }

        [Fact]
        public async Task A_product_tile_opens_its_product_and_its_saved_price_reaches_the_tiles()
        {
            Screen();
            var key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var category = new Category { Id = "c" + key, Name = "Pića" };
            await ViewModelLocator.Resolve<ICategoryService>().InsertCategoryAsync(category);
            await ViewModelLocator.Resolve<IUnitService>().InsertUnitAsync(new Unit { Id = "u" + key, Name = "kom" });
            await ViewModelLocator.Resolve<ITaxService>().InsertTaxAsync(new Tax { Id = "t" + key, Name = "PDV 21", TaxRate = 21 });
            var coffee = new Product { Id = "p" + key, Code = key, Name = "Kafa", CategoryId = category.Id, UnitId = "u" + key, TaxId = "t" + key, Price = 1.5f };
            var products = ViewModelLocator.Resolve<IProductService>();
            await products.InsertProductAsync(coffee);
            var main = ViewModelLocator.Resolve<MainViewModel>();
            (main.SelectedCategory, main.Products, main.ProductInSaleOrders) = (category, new ObservableCollection<Product> { coffee }, new ObservableCollection<ProductInSaleOrder>());
            // The main view shows the category and its one product with an empty sale. This task
            // completes when main raises a change for Products.
            var reloaded = new TaskCompletionSource();
            main.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(main.Products)) reloaded.TrySetResult(); };

            // Tapping the tile opens the product page filled from the stored product, including
            // its category, unit and tax.
            await Finished.Run(main.ViewProductCommand, coffee);
            var product = (AddProductViewModel)Top.BindingContext;
            Assert.Equal(("Kafa", key, 1.5f, "Pića", "kom", 21f), (product.ProductName, product.ProductCode, product.Price, product.SelectedCategory.Name, product.SelectedUnit.Name, product.SelectedTax.TaxRate));
            product.Price = 1.6f;
            await Finished.Run(product.AddProduct_SaveCommand);
            // Waits up to ten seconds for main to reload its products after the save; WaitAsync
            // throws a TimeoutException if the reload never comes.
            await reloaded.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(1.6f, main.Products.Single().Price);
        }

        [Fact]
        public async Task The_inventory_lists_the_stock_left_after_a_sale_and_its_search_filters_it()
        {
            var (db, settings, manager) = await SaleTests.Fiscalizing();
            var products = SaleTests.Products(db);
            var coffee = new Product { Id = "a", Code = "a", Name = "Kafa", CategoryId = "c", UnitId = "kom", Price = 1.5f, TaxRate = 21 };
            await products.InsertProductAsync(coffee);
            await products.InsertProductAsync(new Product { Id = "b", Code = "b", Name = "Sok", CategoryId = "c", UnitId = "kom", Price = 2, TaxRate = 21 });
            // Opening stock is 10 of Kafa and 5 of Sok, both in the same unit.
            await products.UpdateStockBalanceAsync(new()
            {
                new StockBalanceItem { Id = "i1", ProductId = "a", UnitId = "kom", Quantity = 10, UpdateType = UpdateType.Increase },
                new StockBalanceItem { Id = "i2", ProductId = "b", UnitId = "kom", Quantity = 5, UpdateType = UpdateType.Increase },
            });
            // Selling 2 of Kafa leaves 10 − 2 = 8, while Sok keeps 5.
            await Sell(db, settings, manager, new OrderInfo
            {
                ProductInSaleOrder = new ObservableCollection<ProductInSaleOrder> { Line(coffee, 2) },
                SelectedOperater = new Operater { OperaterCode = "oo123oo123", Name = "Ana" }
            });

            var vm = new InventoryViewModel(products);
            await vm.InitializeAsync(null);
            Assert.Equal(new[] { ("Kafa", 8f), ("Sok", 5f) }, vm.StockBalances.Select(x => (x.Product.Name, x.Quantity)).OrderBy(x => x.Item1));
            // The lower-case "kaf" still matches "Kafa", and Sok drops out of the list.
            vm.ScannedText = "kaf";
            await vm.SearchStockBalance();
            Assert.Equal(("Kafa", 8f), vm.StockBalances.Select(x => (x.Product.Name, x.Quantity)).Single());
        }

        [Fact]
        public async Task Stock_in_sorts_its_products_by_name_a_refresh_stops_its_spinner_and_a_swiped_purchase_line_is_edited_alone()
        {
            var navigation = Screen();
            var key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var products = ViewModelLocator.Resolve<IProductService>();
            foreach (var (id, name) in new[] { ("1", "Kafa"), ("2", "Voda"), ("3", "Sok") })
                await products.InsertProductAsync(new Product { Id = key + id, Code = key + id, Name = name, CategoryId = "c", UnitId = "kom" });
            var stockIn = ViewModelLocator.Resolve<StockInViewModel>();
            // The key is the prefix of all three product codes, and the list then holds just these
            // three products.
            stockIn.ScannedText = key;
            // The first sort orders names ascending and the second reverses them.
            await Finished.Run(stockIn.NameSortingCommand);
            Assert.Equal(new[] { "Kafa", "Sok", "Voda" }, stockIn.Products.Select(x => x.Name));
            await Finished.Run(stockIn.NameSortingCommand);
            Assert.Equal(new[] { "Voda", "Sok", "Kafa" }, stockIn.Products.Select(x => x.Name));
            // Refresh must clear IsRefreshing when it ends, or the spinner keeps turning.
            stockIn.IsRefreshing = true;
            await Finished.Run(stockIn.RefreshCommand);
            Assert.False(stockIn.IsRefreshing);

            // Both lines have the same product Id and differ only by unit and price, so the edit
            // must pick the line by index, not by Id.
            var lines = new ObservableCollection<ProductInPurchaseOrder>
            {
                new ProductInPurchaseOrder { Id = key + "3", Name = "Sok", UnitId = "kom", PurchaseQuantity = 1, PurchasePrice = 1 },
                new ProductInPurchaseOrder { Id = key + "3", Name = "Sok", UnitId = "gaj", PurchaseQuantity = 1, PurchasePrice = 6 },
            };
            await navigation.NavigateToAsync<PurchaseOrderViewModel>(new PurchaseOrderInfo { ProductInPurchaseOrder = lines });
            // SendAppearing runs the page's appearing handlers as if it had been shown.
            Top.SendAppearing();
            var order = (PurchaseOrderViewModel)Top.BindingContext;
            order.ItemIndex = 1;
            // UpdateItemAsync is left running while the popup it opens is handled.
            _ = order.UpdateItemAsync();
            var popup = (PopupUpdateItemInPurchaseOrderView)PopupNavigation.Instance.PopupStack.Last();
            // The popup is polled until its CloseButtonEventHandler is set, before the OK handler
            // is used.
            while (popup.CloseButtonEventHandler == null)
                await Task.Delay(10);
            popup.Context.ProductInPurchaseOrder.PurchaseQuantity = 4;
            // The private Ok_Clicked handler is invoked by reflection, as a tap would; only the
            // second line takes quantity 4.
            typeof(PopupUpdateItemInPurchaseOrderView).GetMethod("Ok_Clicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(popup, new object[] { null, EventArgs.Empty });
            Assert.Equal(new[] { 1, 4 }, lines.Select(x => x.PurchaseQuantity));
        }

        [Fact]
        public async Task The_store_printer_and_application_pages_save_their_rows_and_read_them_back()
        {
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("dldpos").FullName;
            TestPlatform.Start();
            // This test builds SettingsService on its own database file instead of resolving it.
            var settings = new SettingsService(new SettingRepository(new DbContext()));
            // The store row is seeded with a tax number only.
            await settings.InsertSettingAsync(new Setting { Id = "s0", SettingType = (int)SettingType.StoreSetting, Data = JsonConvert.SerializeObject(new StoreSettings { TaxNumber = "12345678" }) });

            var store = new StoreSettingViewModel(settings);
            await store.InitializeAsync(null);
            store.StoreSettings.CompanyName = "Test d.o.o.";
            // Each page then saves its settings: the store page with a company name, the printer
            // page with a network address, and the application page with its options.
            await Finished.Run(store.SaveCommand);
            await Finished.Run(new ReceiptPrinterViewModel(settings) { SelectedConnectionType = (int)ConnectionType.Network, IpAddress = "127.0.0.1", Port = "9100", SaleOrderFooter = "Hvala" }.SaveCommand);
            await Finished.Run(new ApplicationSettingViewModel(settings) { IsPreventSellWhenNegative = true, EfiTaxProductionServer = "http://127.0.0.1:1/fs-v1" }.SaveCommand);

            // New view models read everything back. The seeded tax number survives the store save,
            // and three rows exist, one per page, so the store row was not duplicated.
            store = new StoreSettingViewModel(settings);
            var printer = new ReceiptPrinterViewModel(settings);
            var application = new ApplicationSettingViewModel(settings);
            await store.InitializeAsync(null);
            await printer.InitializeAsync(null);
            await application.InitializeAsync(null);
            Assert.Equal(("12345678", "Test d.o.o."), (store.StoreSettings.TaxNumber, store.StoreSettings.CompanyName));
            Assert.Equal((true, "127.0.0.1", "9100", "Hvala"), (printer.IsNetwork, printer.IpAddress, printer.Port, printer.SaleOrderFooter));
            Assert.Equal((true, "http://127.0.0.1:1/fs-v1"), (application.IsPreventSellWhenNegative, application.EfiTaxProductionServer));
            Assert.Equal(3, (await settings.GetAllSettingsAsync()).Count());
        }

        [Fact]
        public async Task The_exported_tables_are_shared_as_a_content_uri_of_the_app()
        {
            var navigation = Screen();
            var export = ((ExportDataPopupView)await navigation.NavigateToPopupAsync<ExportDataPopupViewModel>()).Context;
            (export.AllowExportCustomers, export.AllowExportSuppliers) = (false, false); // an empty table is read as null
            var shared = new List<string>();
            // Intents raised through Android.App.Activity's non-public static Unresolved event are
            // collected as strings. The handler is removed in finally so later tests do not add to
            // this list.
            Action<Android.Content.Intent> chooser = intent => shared.Add(intent.ToString());
            var unresolved = typeof(Android.App.Activity).GetEvent("Unresolved", BindingFlags.NonPublic | BindingFlags.Static);
            unresolved.GetAddMethod(true).Invoke(null, new object[] { chooser });
            try { await Finished.Run(export.OkCommand); }
            finally { unresolved.GetRemoveMethod(true).Invoke(null, new object[] { chooser }); }

            // Exactly one intent is shared, and it carries the exported workbook as a content URI
            // of the app's file provider.
            Assert.Contains("STREAM=content://com.studiodld.dldpos.fileprovider/files/dldpos_data.xlsx", Assert.Single(shared));
        }

        [Fact]
        public async Task A_wrong_PIN_keeps_the_operator_page_and_the_right_one_signs_in_the_operator_of_the_next_bill()
        {
            var (db, settings, manager) = await SaleTests.Fiscalizing();
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(Application.Current, typeof(App));
            // A random six-digit internal code keeps this operator apart from other operator rows.
            var code = new Random().Next(100000, 999999).ToString();
            await ViewModelLocator.Resolve<IOperaterService>().InsertOperaterAsync(new Operater { Id = "o" + code, InternalCode = code, Password = "1234", OperaterCode = "op456op456", Name = "Ana" });
            var coffee = new Product { Id = "a", Code = "a", Name = "Kafa", CategoryId = "c", UnitId = "kom", Price = 1.5f, TaxRate = 21 };
            await SaleTests.Products(db).InsertProductAsync(coffee);
            // MainViewModel gets only products and settings here, with one sale line already in
            // place.
            var main = new MainViewModel(SaleTests.Products(db), null, settings, null, null, null, null)
            { ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder> { Line(coffee, 1) } };

            await Finished.Run(main.ShowOperaterCommand);
            var operater = (OperaterViewModel)Top.BindingContext;
            operater.Code = code;
            operater.Password = "4321";
            // A wrong password keeps the operator page on top and selects no operator.
            await Finished.Run(operater.PrijavaCommand);
            Assert.IsType<OperaterView>(Top);
            Assert.Null(main.SelectedOperater);
            operater.Password = "1234";
            await Finished.Run(operater.PrijavaCommand);
            // The right password returns navigation to the single root page.
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);

            // The next bill is built from main's state, so the stored order carries the signed-in
            // operator's code and name.
            var order = await Sell(db, settings, manager, new OrderInfo
            {
                ProductInSaleOrder = main.ProductInSaleOrders,
                SelectedCustomer = main.SelectedCustomer,
                SelectedOperater = main.SelectedOperater
            });
            Assert.Equal(("op456op456", "Ana"), (order.OperaterCode, order.Creator));
        }
    }
}
