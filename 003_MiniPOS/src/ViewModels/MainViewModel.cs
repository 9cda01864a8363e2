/*
 * Runs the point-of-sale main screen. It keeps the product list filtered by unit, category and
 * search text, builds the current sale order in memory, and opens the settings, operator, deposit
 * and report screens. The constructor subscribes to MessagingCenter messages through which other
 * screens send back selections, order totals, timer start and stop requests and downloaded images.
 * The constructor also creates a timer that runs background synchronization. Each sync sends
 * TimerRequestStop before it starts and TimerRequestStart when it ends, so the timer is paused
 * while MakeSynchronize runs. InitializeAsync fills the defaults and loads the stored settings
 * that later methods read, then checks the day's deposit and picks an operator.
 */
#region

using MiniPOS.AppSettings;
using System;
using MiniPOS.BackgroundProcess;
using MiniPOS.Entity;
using MiniPOS.Models;
using MiniPOS.ViewModels.Base;
using Fiskalizacija;
using Fiskalizacija.Efi;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using MiniPOS.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Managements;
using MiniPOS.ViewModels.Reports;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using Fiskalizacija.Models;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;


#endregion

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// View model behind the main sales screen. It holds the filter selections, the product list
    /// and the lines of the order being built, and shares them with popups and other screens
    /// through MessagingCenter and Settings.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private readonly ICustomerService _customerService;
        private readonly ISettingsService _settingsService;
        private readonly IDepositService _depositService;
        private readonly IFiskalizacijaManager _fiskalizacijaManager;
        private readonly IOperaterService _operaterService;

        /// <summary>
        /// Current selections. Unit and category feed SearchRequest, and the customer and operator
        /// are passed to the screens opened from here.
        /// </summary>
        private Category _selectedCategory;
        private Customer _selectedCustomer;
        private Unit _selectedUnit;
        private Operater _selectedOperater;
        private ObservableCollection<Product> _products = new ObservableCollection<Product>();
        /// <summary>
        /// Code and password cached from the last operator chosen here or through the
        /// SelectedOperaterOperaterViewModel message. ShowOperater uses them to build a placeholder
        /// when no operator object is selected.
        /// </summary>
        private string _operaterInternalCode;
        private string _operaterPassword;
        private string _scannedText;
        private bool _hasProductInSaleOrder;
        /// <summary>
        /// Starts true so the empty-order state shows before InitializeAsync runs.
        /// </summary>
        private bool _noProductInSaleOrder = true;
        private bool _noDepositeForDay;
        private string _productInSaleOrderSummary;
        private bool _listVisible;
        public bool _isCompleted;
        private ObservableCollection<ProductInSaleOrder> _productsInSaleOrder;
        private readonly SyncDataManager _syncDataManager;
        private readonly MiniPOSTimer _timer;
        private bool _isRefreshing;
        private bool _isEnableDisplayProductImage;

        /// <summary>
        /// These start as defaults. LoadApplicationSettings replaces each one with the stored JSON
        /// when a record of that setting type exists, and otherwise keeps the previous value.
        /// </summary>
        private ApplicationSettings ApplicationSettings { get; set; } = new ApplicationSettings();
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();

        public MainViewModel(IProductService productService, ICustomerService customerService,
            ISettingsService settingsService, IDepositService depositService, IFiskalizacijaManager fiskalizacijaManager,
        IOperaterService operaterService, SyncDataManager syncDataManager)
        {
            _productService = productService;
            _customerService = customerService;
            _settingsService = settingsService;
            _depositService = depositService;
            _fiskalizacijaManager = fiskalizacijaManager;
            _operaterService = operaterService;
            _syncDataManager = syncDataManager;
            // Each tick starts SynchronizeData and discards the task without awaiting it. The
            // interval is GlobalSettings.TimeForSync seconds, and starting and stopping are driven
            // by the TimerRequestStart and TimerRequestStop subscriptions below.
            _timer = new MiniPOSTimer(TimeSpan.FromSeconds(GlobalSettings.TimeForSync), () => _ = SynchronizeData());
            // The list panel is visible by default on any idiom other than phone. ShowListCommand
            // toggles it.
            _listVisible = Device.Idiom != TargetIdiom.Phone;

            // Each subscription is first removed for this subscriber, so this instance keeps one
            // handler per message.
            MessagingCenter.Unsubscribe<Unit>(this, Settings.SelectedUnitMainView);
            MessagingCenter.Subscribe<Unit>(this, Settings.SelectedUnitMainView, (args) =>
            {
                // The work runs on the main thread because it updates bound properties.
                // SelectedUnit is assigned before the search because SearchRequest reads it at the
                // moment of the call.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = true;
                    SelectedUnit = args;
                    Products = await _productService.SearchProductAsync(this.SearchRequest);
                    IsBusy = false;
                });
            });

            MessagingCenter.Unsubscribe<Category>(this, Settings.SelectedCategoryMainView);
            MessagingCenter.Subscribe<Category>(this, Settings.SelectedCategoryMainView, (args) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = true;
                    SelectedCategory = args;
                    Products = await _productService.SearchProductAsync(this.SearchRequest);
                    IsBusy = false;
                });
            });

            MessagingCenter.Unsubscribe<Operater>(this, Settings.SelectedOperaterOperaterViewModel);
            // Besides the selection, whose setter also writes Settings.DefaultOperater, the
            // operator's code and password are cached for ShowOperater's placeholder.
            MessagingCenter.Subscribe<Operater>(this, Settings.SelectedOperaterOperaterViewModel, (args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    SelectedOperater = args;
                    _operaterInternalCode = args.InternalCode;
                    _operaterPassword = args.Password;
                    IsBusy = false;
                });
            });

            MessagingCenter.Unsubscribe<Product>(this, Settings.SavedProductMainView);
            // A saved product can change what the current filters match, so the list is searched
            // again.
            MessagingCenter.Subscribe<Product>(this, Settings.SavedProductMainView, async (args) =>
            {
                Products = await _productService.SearchProductAsync(this.SearchRequest);
            });

            MessagingCenter.Unsubscribe<Customer>(this, Settings.SelectedCustomerMainView);
            MessagingCenter.Subscribe<Customer>(this, Settings.SelectedCustomerMainView, (args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    SelectedCustomer = args;
                    IsBusy = false;
                });
            });

            // Change Saleoder Summary
            MessagingCenter.Unsubscribe<FooterSummary>(this, Settings.SaleOrderItemsChanged);
            // This handler is where order totals sent from other screens, from CancelOrderAsync
            // and from DeleteItemInSaleOrderAsync update the order state. A zero quantity or a
            // cancel clears the lines and sets App.IsOrderCompleted, which makes InitializeAsync
            // start a fresh collection. Otherwise only the summary text is rebuilt from the
            // message, so TotalQuantity 3 and TotalPrice 450 format ItemAdded with 3 and the
            // formatted 450.
            MessagingCenter.Subscribe<FooterSummary>(this, Settings.SaleOrderItemsChanged, (args) =>
            {
                if (args.TotalQuantity == 0 || args.IsCancel)
                {
                    HasProductInSaleOrders = false;
                    NoProductInSaleOrders = true;
                    ProductInSaleOrders.Clear();
                    App.IsOrderCompleted = true;
                }
                else
                {
                    HasProductInSaleOrders = true;
                    NoProductInSaleOrders = false;
                    var iznos = CurrencyHelpers.FormatPrice(args.TotalPrice);
                    ProductInSaleOrderSummary = string.Format(AppResources.ItemAdded, args.TotalQuantity, iznos);
                }
            });

            MessagingCenter.Unsubscribe<string>(this, Settings.TimerRequestStart);
            // Timer control messages. SynchronizeData and SyncImmediately send them around each
            // sync, so the timer is stopped for the duration of the sync and restarted afterwards.
            MessagingCenter.Subscribe<string>(this, Settings.TimerRequestStart, (args) =>
            {
                _timer.Start();
            });

            MessagingCenter.Unsubscribe<string>(this, Settings.TimerRequestStop);
            MessagingCenter.Subscribe<string>(this, Settings.TimerRequestStop, (args) =>
            {
                _timer.Stop();
            });

            MessagingCenter.Unsubscribe<string>(this, Settings.SyncImmediately);
            // Settings are reloaded first, so the sync and the image-display check read current
            // values. SyncImmediately then runs in the background and sends its own stop and start
            // messages.
            MessagingCenter.Subscribe<string>(this, Settings.SyncImmediately, async (args) =>
            {
                _timer.Stop();
                await LoadApplicationSettings();
                _timer.Stop();
                SyncImmediately();
                _timer.Start();
            });

            MessagingCenter.Unsubscribe<string>(this, Settings.StoreSettingView);
            // Reloads the settings with the timer paused, which also rebuilds
            // Settings.DefaultSeller from the new store data.
            MessagingCenter.Subscribe<string>(this, Settings.StoreSettingView, async (args) =>
            {
                _timer.Stop();
                await LoadApplicationSettings();
                _timer.Start();
            });

            MessagingCenter.Unsubscribe<DownloadItem>(this, Settings.ImageDownloadCompleted);
            // A null message is ignored. Otherwise the data is written to the stored product with
            // the same Id.
            MessagingCenter.Subscribe<DownloadItem>(this, Settings.ImageDownloadCompleted, async (args) =>
            {
                if (args != null)
                {
                    await UpdateProductImage(args);
                }
            });
        }

        /// <summary>
        /// Looks the product up by Id and saves the downloaded data as its Image; if no product
        /// matches, the data is dropped. The in-memory Products list is not changed here, and
        /// StartDownloadProductImage searches again so stored images can appear.
        /// </summary>
        private async Task UpdateProductImage(DownloadItem downloadItem)
        {
            var product = await _productService.GetProductAsync(x => x.Id == downloadItem.Id);
            if (product != null)
            {
                product.Image = downloadItem.Data;
                await _productService.UpdateProductAsync(product);
            }
        }

        /// <summary>
        /// Loads the three setting records by SettingType and deserializes each record's Data JSON
        /// into its settings object. A missing record leaves the current object as it is, so on the
        /// first call the defaults stay.
        /// </summary>
        private async Task LoadApplicationSettings()
        {
            var applicationSetting =
                          await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.ApplicationSetting);

            if (applicationSetting != null)
            {
                ApplicationSettings = JsonConvert.DeserializeObject<ApplicationSettings>(applicationSetting.Data);
                // The production fiscalization URL is replaced only outside demo mode and only
                // when the stored server value is longer than 10 characters. An empty or shorter
                // value keeps the existing URL.
                if (!Fiskalizacija.Efi.Fiscalization.Demo && !string.IsNullOrEmpty(ApplicationSettings.EfiTaxProductionServer) && ApplicationSettings.EfiTaxProductionServer.Length > 10)
                {
                    Fiscalization.SERVICE_URL_PRODUCTION = ApplicationSettings.EfiTaxProductionServer;
                }
            }

            var storeSetting =
                await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);

            if (storeSetting != null)
            {
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(storeSetting.Data);
            }
            
            var printerSetting =
                await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.PrinterSetting);

            if (printerSetting != null)
            {
                PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(printerSetting.Data);
            }

            // Seller data is rebuilt from StoreSettings on every call, using default values when
            // no store record exists.
            Settings.DefaultSeller = new SellerDto()
            {
                Name = StoreSettings.CompanyName,
                Address = StoreSettings.CompanyAddress,
                Pib = StoreSettings.TaxNumber,
                Town = StoreSettings.CompanyTown
            };
        }

        /// <summary>
        /// When the device reports Internet access, runs a full sync and a product reload on a
        /// background task. Without Internet access nothing happens and IsBusy is left unchanged.
        /// </summary>
        private void SyncImmediately()
        { 
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                IsBusy = true;
                Task.Run(async () =>
                {
                    // The timer is stopped through the message subscription. The finally block
                    // restarts it and clears IsBusy even when the sync or the search throws.
                    MessagingCenter.Send<string>("", Settings.TimerRequestStop);
                    try
                    {
                        await _syncDataManager.MakeSynchronize();
                        Products = await _productService.SearchProductAsync(this.SearchRequest);
                        // Image download runs after the product list is reloaded, because it walks
                        // Products to find items that still lack an image.
                        if (ApplicationSettings.IsEnableDisplayProductImage)
                        {
                            await StartDownloadProductImage();
                        }
                    }
                    finally
                    {
                        MessagingCenter.Send<string>("", Settings.TimerRequestStart);
                        IsBusy = false;
                    }
                });
            }
        }


        /// <summary>
        /// Requests a download for each listed product that has a thumbnail URL and no image,
        /// awaiting them one after another; other products are skipped. When at least one download
        /// was requested, the list is searched again so images stored by UpdateProductImage can
        /// appear.
        /// </summary>
        private async Task StartDownloadProductImage()
        {
            if (Products != null && Products.Any())
            {
                bool hasAny = false;
                foreach (var item in Products)
                {
                    if (!string.IsNullOrEmpty(item.ThumbnailUrl) && item.Image == null)
                    {
                        hasAny = true;
                        await DependencyService.Get<IDownloadImageService>().DownloadImage(item.ThumbnailUrl, item.Id);
                    }
                }
                if (hasAny)
                {
                    Products = await _productService.SearchProductAsync(this.SearchRequest);
                }
            }
        }

        /// <summary>
        /// Used as the timer callback and by RefreshDataAsync. It syncs only when Internet access
        /// is reported, and it neither reloads products nor sets IsBusy. The finally block sends
        /// the restart message even when MakeSynchronize throws.
        /// </summary>
        private async Task SynchronizeData()
        {
            Console.WriteLine("Execute sync on background process: " + DateTime.UtcNow.ToLocalTime().ToString("dd/MM/yyyy hh:mm ss"));
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                MessagingCenter.Send<string>("", Settings.TimerRequestStop);
                try
                {
                    await _syncDataManager.MakeSynchronize();
                }
                finally
                {
                    MessagingCenter.Send<string>("", Settings.TimerRequestStart);
                }
            }
        }

        /// <summary>
        /// Shows an alert when no deposit is recorded for the day, then opens the sale order in
        /// either case. NoDepositeForDay is set by InitializeAsync.
        /// </summary>
        public async Task GotoSaleOrderAsync(OrderInfo orderInfo)
        {
            if (NoDepositeForDay)
            {
                await DialogService.ShowAlertAsync("Morate uneti depozit! Ako nemate interneta ili servis nije dostupan obavezno pre fiskalizacije računa unesite depozit!!!", "Unesite depozit", "Ok");
            }
            await NavigationService.NavigateToAsync<SaleOrderViewModel>(orderInfo);
        }
        /// <summary>
        /// True when the deposit service reports no deposit for the current day.
        /// </summary>
        public bool NoDepositeForDay
        {
            get { return _noDepositeForDay; }
            set
            {
                _noDepositeForDay = value;
                RaisePropertyChanged(() => NoDepositeForDay);
            }
        }
        public bool ListVisible
        {
            get { return _listVisible; }
            set
            {
                _listVisible = value;
                RaisePropertyChanged(() => ListVisible);
            }
        }
        /// <summary>
        /// Search results reach the view by replacing the whole collection, because this setter
        /// raises the change notification.
        /// </summary>
        public ObservableCollection<Product> Products
        {
            get { return _products; }
            set { _products = value; RaisePropertyChanged(() => Products); }
        }

        /// <summary>
        /// Name sort state: "-1" before the first sort, then "0" and "1" alternate through
        /// NameSortingCommandAsync.
        /// </summary>
        private string _nameSortValue = "-1";
        public string NameSortValue
        {
            get { return _nameSortValue; }
            set { _nameSortValue = value; RaisePropertyChanged(() => NameSortValue); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; RaisePropertyChanged(() => IsRefreshing); }
        }

        /// <summary>
        /// Lines of the order being built. The field is null until InitializeAsync creates the
        /// collection, so adding, updating and deleting lines depend on InitializeAsync having run.
        /// </summary>
        public ObservableCollection<ProductInSaleOrder> ProductInSaleOrders
        {
            get { return _productsInSaleOrder; }
            set { _productsInSaleOrder = value; RaisePropertyChanged(() => ProductInSaleOrders); }
        }

        /// <summary>
        /// Each place that sets this flag also sets HasProductInSaleOrders to its inverse.
        /// </summary>
        public bool NoProductInSaleOrders
        {
            get { return _noProductInSaleOrder; }
            set { _noProductInSaleOrder = value; RaisePropertyChanged(() => NoProductInSaleOrders); }
        }
        /// <summary>
        /// Bound to the search bar. SearchRequest uses it as the product name filter, and it is
        /// cleared after a scanned code adds a product.
        /// </summary>
        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }
        public bool HasProductInSaleOrders
        {
            get { return _hasProductInSaleOrder; }
            set
            {
                _hasProductInSaleOrder = value;
                RaisePropertyChanged(() => HasProductInSaleOrders);
            }
        }
        public string ProductInSaleOrderSummary
        {
            get { return _productInSaleOrderSummary; }
            set
            {
                _productInSaleOrderSummary = value;
                RaisePropertyChanged(() => ProductInSaleOrderSummary);
            }
        }

        public Customer SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                _selectedCustomer = value;
                RaisePropertyChanged(() => SelectedCustomer);
            }
        }

        /// <summary>
        /// The setter also writes Settings.DefaultOperater. InitializeAsync assigns the backing
        /// field directly, which skips this write and the change notification.
        /// </summary>
        public Operater SelectedOperater
        {
            get { return _selectedOperater; }
            set
            {
                _selectedOperater = value;
                Settings.DefaultOperater = value;
                RaisePropertyChanged(() => SelectedOperater);
            }
        }

        public Unit SelectedUnit
        {
            get { return _selectedUnit; }
            set { _selectedUnit = value; RaisePropertyChanged(() => SelectedUnit); }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; RaisePropertyChanged(() => SelectedCategory); }
        }

        public bool IsEnableDisplayProductImage
        {
            get { return _isEnableDisplayProductImage; }
            set { _isEnableDisplayProductImage = value; RaisePropertyChanged(() => IsEnableDisplayProductImage); }
        }

        /// <summary>
        /// Only selections that are still null are filled, so choices already made through messages
        /// are kept when the screen initializes again.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            if (SelectedUnit == null)
                SelectedUnit = Settings.DefaultUnit;

            if (SelectedCategory == null)
                SelectedCategory = Settings.DefaultCategory;

            // Picks the first non-deleted customer flagged as default. It falls back to
            // Settings.DefaultCustomer when no customer is flagged or none exist.
            if (SelectedCustomer == null)
            {
                var customers = await _customerService.GetAllCustomerAsync(x => x.Deleted == (int)Deleted.No);
                if (customers != null && customers.Any())
                {
                    var defaultCustomer = customers.FirstOrDefault(x => x.IsDefault == (int)CustomerIsDefaultType.DefaultValue);
                    if (defaultCustomer != null)
                    {
                        SelectedCustomer = defaultCustomer;
                    }
                    else
                    {
                        SelectedCustomer = Settings.DefaultCustomer;
                    }
                }
                else
                {
                    SelectedCustomer = Settings.DefaultCustomer;
                }
            }

            // Products are searched here only when the list is empty. Later refreshes come from
            // the message handlers and commands.
            if (!Products.Any())
            {
                Products = await _productService.SearchProductAsync(this.SearchRequest);
            }

            // Load settings
            bool otvoriSetting = false;
            // Settings must be loaded before the TcrCode check and the operator check, because
            // both read StoreSettings.
            await LoadApplicationSettings();
            IsEnableDisplayProductImage = ApplicationSettings.IsEnableDisplayProductImage;
            // With an empty TcrCode and a logged-in GlobalSettings.User, the timer is stopped and
            // the store settings screen opens. The method returns here, so deposit, order and
            // operator setup do not run on this pass.
            if (string.IsNullOrEmpty(StoreSettings.TcrCode) && GlobalSettings.User != null)
            {
                MessagingCenter.Send<string>("", Settings.TimerRequestStop);
                otvoriSetting = true;
                await OpenStoreSettingCommandAsync();
                return;
            }

            // The service reports whether a deposit exists for today, and the flag is its
            // negation.
            NoDepositeForDay = !await _depositService.CheckDepositForDay();

            // A completed or cancelled order, flagged by the SaleOrderItemsChanged handler, makes
            // the screen start with a new empty collection. Otherwise the existing lines are kept.
            if (App.IsOrderCompleted)
                ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder>();

            if (ProductInSaleOrders == null)
                ProductInSaleOrders = new ObservableCollection<ProductInSaleOrder>();

            HasProductInSaleOrders = ProductInSaleOrders.Any();
            NoProductInSaleOrders = !ProductInSaleOrders.Any();

            // With no operator selected, the first non-deleted operator is taken and its code and
            // password are cached. If a TcrCode is configured and there is still no operator, or
            // it has no OperaterCode, the operator screen is opened.
            if (_selectedOperater == null)
            {
                var operaters = await _operaterService.GetAllOperaterAsync(x => x.Deleted == (int)Deleted.No);
                var firstOperater = operaters.FirstOrDefault();
                if (firstOperater != null)
                {
                    _selectedOperater = firstOperater;
                    _operaterInternalCode = firstOperater.InternalCode;
                    _operaterPassword = firstOperater.Password;
                }
                if (!string.IsNullOrWhiteSpace(StoreSettings?.TcrCode))
                {
                    if (SelectedOperater == null || string.IsNullOrWhiteSpace(_selectedOperater?.OperaterCode))
                    {
                        if (!otvoriSetting)
                        {
                            await ShowOperater();
                        }
                    }
                }
            }

            // Warns when DatumExtensions.IsBelgradeTimeZone returns false, without stopping
            // initialization.
            if (!DatumExtensions.IsBelgradeTimeZone())
            {
                await DialogService.ShowAlertAsync("Neispravna vremenska zona na uređaju, morate podesiti vremensku zonu na Europe/Belgrade", "Upozorenje", AppResources.DialogOk);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Opens the operator screen with the selected operator. When none is selected, it passes a
        /// new Operater carrying the cached code and password and the store's Demo flag.
        /// </summary>
        private Task ShowOperater()
        {
            var placeholderOperater = new Operater
            {
                InternalCode = _operaterInternalCode,
                Password = _operaterPassword,
                Demo = StoreSettings.Demo
            };
            return NavigationService.NavigateToAsync<OperaterViewModel>(SelectedOperater ?? placeholderOperater);
        }

        /// <summary>
        /// A new object is built on every read from the current text, category and unit. A null
        /// selection or a null Id leaves that filter null, and null text becomes an empty name.
        /// </summary>
        public SearchProductInput SearchRequest => new SearchProductInput()
        {
            ProductName = ScannedText ?? "",
            CategoryId = (SelectedCategory != null && SelectedCategory.Id != null) ? SelectedCategory.Id : null,
            UnitId = (SelectedUnit != null && SelectedUnit.Id != null) ? SelectedUnit.Id : null
        };

        /// <summary>
        /// Searches with the current text. When exactly one product matches and the text is longer
        /// than 7 characters and parses as a long, it counts as a scanned code: the text is
        /// cleared, the product is added and search bar focus is requested. So "12345678" with one
        /// match is added, while "1234567" or "ABC12345" only filter the list.
        /// </summary>
        public async Task SearchProductWhenScan()
        {
            IsBusy = true;
            Products = await _productService.SearchProductAsync(this.SearchRequest);
            if (Products.Any() && Products.Count == 1)
            {
                if (SearchRequest.ProductName?.Length > 7 && long.TryParse(SearchRequest.ProductName, out var x))
                {
                    ScannedText = null;
                    await AddProductToSaleOrders(Products.FirstOrDefault());
                    MessagingCenter.Send("", Settings.SearchBarFocus);
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Adds one unit of the product. It increases an existing line with the same Code, or
        /// creates a new line with quantity 1.
        /// </summary>
        public async Task AddProductToSaleOrders(Product product)
        {
            var item = ProductInSaleOrders.FirstOrDefault(x => x.Code == product.Code);
            ProductInSaleOrder newProduct = null;
            // With IsPreventSellWhenNegative, the add is skipped when the stock record shows no
            // stock or when the resulting quantity would exceed it. With stock 3 and a line
            // already at 3, 3 + 1 = 4 > 3, so nothing changes. When no stock record is returned,
            // the add goes ahead.
            if (ApplicationSettings.IsPreventSellWhenNegative)
            {
                var stock = await _productService.GetStockBalanceByProduct(product.Id, product.UnitId);
                if (stock != null)
                {
                    if (stock.Quantity <= 0)
                    { 
                        // NEMA STOCK
                        return;
                    }
                    if ((item != null ? item.Quantity + 1 : 1) > stock.Quantity)
                    { 
                        // KOLICINA VECA OD STANJA
                        return;
                    }
                }
            }

            // An existing line changes in place, so only a new line raises the collection
            // notification below.
            if (item != null)
                item.Quantity = item.Quantity + 1;
            else
            {
                newProduct = new ProductInSaleOrder
                {
                    Id = product.Id,
                    Code = product.Code,
                    Name = product.Name,
                    UnitId = product.UnitId,
                    UnitName = product.Unit.Name,
                    Price = product.Price,
                    TaxRate = product.TaxRate,
                    TaxId = product.TaxId,
                    Quantity = 1
                };
                ProductInSaleOrders.Add(newProduct);
                RaisePropertyChanged(() => ProductInSaleOrders);
            }
            // The order is marked as not completed, so InitializeAsync keeps these lines when the
            // screen initializes again.
            HasProductInSaleOrders = ProductInSaleOrders.Any();
            NoProductInSaleOrders = !HasProductInSaleOrders;
            App.IsOrderCompleted = false;
            FormatSummary();
            // A newly created zero-price line opens the update popup at once when
            // IsEnableStaffCannotAdjustSalePrice is set. The flags and summary are refreshed again
            // after the popup closes, because it may change or remove the line.
            if (newProduct != null && product.Price == 0 && ApplicationSettings != null && ApplicationSettings.IsEnableStaffCannotAdjustSalePrice)
            {
                await UpdateItemAsync(newProduct);
                HasProductInSaleOrders = ProductInSaleOrders.Any();
                NoProductInSaleOrders = !HasProductInSaleOrders;
                App.IsOrderCompleted = false;
                FormatSummary();
            }
        }

        /// <summary>
        /// Opens the add-item popup with a one-unit line built from the product. If the popup
        /// closes without cancel and returns a line, that line is appended as a separate entry,
        /// with no merging by Code. The popup is dismissed in both cases, and the method completes
        /// when PageClosedTask does.
        /// </summary>
        public async Task OpenItemAdjust(Product product)
        {
            var saleItem = new ProductInSaleOrder
            {
                Id = product.Id,
                Code = product.Code,
                Name = product.Name,
                UnitId = product.UnitId,
                UnitName = product.Unit?.Name,
                Quantity = 1,
                Price = product.Price,
                Discount = 0,
                TaxRate = product.TaxRate,
                TaxId = product.TaxId
            };
            var popupPage =
                await NavigationService.NavigateToPopupAsync<PopupAddSaleItemViewModel>(saleItem) as PopupAddSaleItemView;
            if (popupPage != null)
                popupPage.CloseButtonEventHandler += async (sender, obj) =>
                {
                    if (!popupPage.IsCancel)
                    {
                        var addedItem = popupPage.PopupResult;
                        if (addedItem != null)
                        {
                            ProductInSaleOrders.Add(addedItem);
                            HasProductInSaleOrders = ProductInSaleOrders.Any();
                            NoProductInSaleOrders = !HasProductInSaleOrders;
                            FormatSummary();
                        }
                    }

                    await PopupNavigation.Instance.PopAsync();
                };

            await popupPage.PageClosedTask;
        }

        /// <summary>
        /// The popup edits a copy of the line, so the order line changes only when the popup is
        /// confirmed. On confirm, the line with the same Id gets the returned quantity, price and
        /// discount, or is removed when the quantity is 0. A cancel or a null argument leaves the
        /// order as it is.
        /// </summary>
        public async Task UpdateItemAsync(ProductInSaleOrder product)
        {
            if (product != null)
            { 
                var popupPage =
                    await NavigationService.NavigateToPopupAsync<PopupUpdateItemInSaleOrderViewModel>(new ProductInSaleOrder
                    {
                        Id = product.Id,
                        Name = product.Name,
                        Quantity = product.Quantity,
                        Price = product.Price,
                        UnitId = product.UnitId,
                        Code = product.Code,
                        Discount = product.Discount,
                        StockBalanceQty = product.StockBalanceQty,
                        TaxId  = product.TaxId,
                        TaxRate = product.TaxRate
                    }) as PopupUpdateItemInSaleOrderView;
                if (popupPage != null)
                    popupPage.CloseButtonEventHandler += (sender, obj) =>
                    {
                        if (!popupPage.IsCancel)
                        {
                            var updatedItem = popupPage.PopupResult;
                            var toUpdate = ProductInSaleOrders.FirstOrDefault(x => x.Id == updatedItem.Id);
                            if (toUpdate != null)
                            {
                                if (updatedItem.Quantity == 0)
                                    ProductInSaleOrders.Remove(toUpdate);
                                else
                                {
                                    toUpdate.Quantity = updatedItem.Quantity;
                                    toUpdate.Price = updatedItem.Price;
                                    toUpdate.Discount = updatedItem.Discount;
                                }
                                FormatSummary();
                            }
                        }

                        PopupNavigation.Instance.PopAsync();
                    };

                await popupPage.PageClosedTask;
            }
        }

        /// <summary>
        /// Counts lines, not units, and sums quantity times price reduced by Discount as a
        /// percentage. A line of 3 at price 50 with discount 0 adds 150.
        /// </summary>
        private void FormatSummary()
        {
            var kol = ProductInSaleOrders.Count();
            var iznos = CurrencyHelpers.FormatPrice(ProductInSaleOrders.Sum(x => (x.Quantity * x.Price) * (1 - (x.Discount / 100))));
            ProductInSaleOrderSummary = string.Format(AppResources.ItemAdded, kol, iznos);
        }

        /// <summary>
        /// Loads every non-deleted product, ignoring the text, unit and category filters.
        /// </summary>
        public async Task LoadProducts()
        {
            Products = await _productService.GetAllProductAsync(x => x.Deleted == (int)Deleted.No);
        }

        /// <summary>
        /// Each command property returns a new Command on every read.
        /// </summary>
        public ICommand SearchCommand => new Command(async () => { await SearchProductWhenScan(); });

        public ICommand ShowOperaterCommand => new Command(async () => { await ShowOperater(); });

        public ICommand ToolbarNotificationCommand => new Command(async () => { await ToolbarNotificationAsync(); });
        private async Task ToolbarNotificationAsync()
        {
            await NavigationService.NavigateToAsync<RemindViewModel>();
        }

        /// <summary>
        /// Opens the product editor for the tapped product's Id.
        /// </summary>
        public ICommand ViewProductCommand => new Command<Product>(async product => { await ProductViewTapped(new ProductItemViewModel { Id = product.Id }); });

        public async Task ProductViewTapped(ProductItemViewModel data)
        {
            await NavigationService.NavigateToAsync<AddProductViewModel>(data);
        }
        public ICommand CancelOrderCommand => new Command(async () => { await CancelOrderAsync(); });

        /// <summary>
        /// After confirmation, sends a cancel summary, which the SaleOrderItemsChanged handler
        /// turns into clearing the lines, then removes the last page from the back stack.
        /// </summary>
        private async Task CancelOrderAsync()
        {
            if (await DialogService.ShowConfirmedAsync(AppResources.ConfirmDiscardSale, AppResources.Warning,
                AppResources.Yes, AppResources.No))
            {
                MessagingCenter.Send(new FooterSummary { IsCancel = true }, Settings.SaleOrderItemsChanged);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
        }

        public ICommand DeleteItemInSaleOrderCommand => new Command(DeleteItemInSaleOrderAsync);
        /// <summary>
        /// Removes the line at ItemIndex after confirmation and publishes the remaining totals; the
        /// handler clears the order when the remaining quantity is 0. Totals are taken before
        /// removal and the deleted line is subtracted. Lines of quantity 2 and 1 at price 10 with
        /// no discount, deleting the first, give 3 − 2 = 1 unit and 30 − 20 = 10.
        /// </summary>
        private async void DeleteItemInSaleOrderAsync()
        {
            if (ItemIndex >= 0)
            {
                var kol = ProductInSaleOrders.Sum(x => x.Quantity);
                var iznos = ProductInSaleOrders.Sum(x => (x.Quantity * x.Price) * (1 - (x.Discount / 100)));
                var selectedItem = ProductInSaleOrders.ElementAt(ItemIndex);
                if (selectedItem != null)
                    if (await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, selectedItem.Name), AppResources.LegalInfo, AppResources.DialogOk, AppResources.Cancel))
                    {
                        kol -= selectedItem.Quantity;
                        iznos -= (selectedItem.Quantity * selectedItem.Price) * (1 - (selectedItem.Discount / 100));
                        ProductInSaleOrders.Remove(selectedItem);
                        // With ItemIndex at -1 the command does nothing until another line is
                        // selected.
                        ItemIndex = -1;
                        MessagingCenter.Send(new FooterSummary { IsCancel = false, TotalQuantity = kol, TotalPrice = iznos }, Settings.SaleOrderItemsChanged);
                    }
            }
        }

        public ICommand ToolbarSettingsCommand => new Command(async () => { await ToolbarSettingsAsync(); });
        private async Task ToolbarSettingsAsync()
        {
            await NavigationService.NavigateToAsync<SettingViewModel>();
        }
        public ICommand DayReportCommand => new Command(async () => { await DayReport(); });

        private async Task DayReport()
        {
            await NavigationService.NavigateToAsync<SaleReceiptSummaryViewModel>();
        }

        public ICommand ToolbarHelpCommand => new Command(async () => { await ToolbarHelpAsync(); });
        private async Task ToolbarHelpAsync()
        {
            await Task.FromResult(false);
        }

        public ICommand RefreshCommand => new Command(async () => { await RefreshDataAsync(); });
        /// <summary>
        /// Pauses the timer around a sync and a product reload. If SynchronizeData throws, the
        /// exception propagates and the reload and IsBusy reset below are skipped.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            IsBusy = true;
            _timer.Stop();
            try
            {
                await SynchronizeData();
            }
            catch (Exception)
            {
                throw;
            }
            Products = await _productService.SearchProductAsync(this.SearchRequest);
            _timer.Start();
            IsBusy = false;
        }

        public ICommand NameSortingCommand => new Command(async () => { await NameSortingCommandAsync(); });
        /// <summary>
        /// Cycles "-1", then "0", then "1", "0" and so on, and runs the search again after each
        /// change.
        /// </summary>
        private async Task NameSortingCommandAsync()
        {
            if (NameSortValue == "-1")
            {
                NameSortValue = "0";
            }
            else
            {
                NameSortValue = (NameSortValue == "0" ? "1" : "0");
            }
            IsBusy = true;
            Products = await _productService.SearchProductAsync(this.SearchRequest);
            IsBusy = false;
        }

        public ICommand OpenUnitCommand => new Command(async () => { await OpenUnitCommandAsync(); });
        /// <summary>
        /// The selected unit is passed only when it has an Id, otherwise the unit screen gets null.
        /// SelectedUnit itself must not be null here.
        /// </summary>
        private async Task OpenUnitCommandAsync()
        {
            await NavigationService.NavigateToAsync<UnitViewModel>(SelectedUnit.Id != null ? SelectedUnit : null);
        }
        public ICommand OpenCustomerCommand => new Command(async () => { await OpenCustomerCommandAsync(); });
        /// <summary>
        /// The same Id rule applies to SelectedCustomer, which must not be null.
        /// </summary>
        private async Task OpenCustomerCommandAsync()
        {
            await NavigationService.NavigateToAsync<CustomersViewModel>(SelectedCustomer.Id != null ? SelectedCustomer : null);
        }

        public ICommand OpenStoreSettingCommand => new Command(async () => { await OpenStoreSettingCommandAsync(); });
        /// <summary>
        /// Passes the currently loaded StoreSettings object. LoadApplicationSettings replaces it
        /// when the StoreSettingView message arrives.
        /// </summary>
        private async Task OpenStoreSettingCommandAsync()
        {
            await NavigationService.NavigateToAsync<StoreSettingViewModel>(this.StoreSettings);
        }


        public ICommand OpenCategoryCommand => new Command(async () => { await OpenCategoryCommandAsync(); });
        /// <summary>
        /// The same Id rule applies to SelectedCategory, which must not be null.
        /// </summary>
        private async Task OpenCategoryCommandAsync()
        {
            await NavigationService.NavigateToAsync<CategoryViewModel>(SelectedCategory.Id != null ? SelectedCategory : null);
        }
        public async Task ShowCamErrorDialog()
        {
            await DialogService.ShowAlertAsync(AppResources.CamNotReady, AppResources.Warning, "OK");
        }

        public ICommand OpenDepositCommand => new Command(async () => { await OpenDepositView(); });

        public async Task OpenDepositView()
        {
            await NavigationService.NavigateToAsync<AddDepositViewModel>();
        }

        public ICommand OpenZReportCommand => new Command(async () => { await OpenZReportCommandAsync(); });
        private async Task OpenZReportCommandAsync()
        {
            // The daily report opens for DateTime.Today, the local date with a zero time part.
            await NavigationService.NavigateToAsync<DailySaleReportViewModel>(DateTime.Today);
        }

        public ICommand ShowListCommand => new Command(async () => { await ShowListCommandAsync(); });

        /// <summary>
        /// Flips ListVisible and returns an already completed task.
        /// </summary>
        private async Task ShowListCommandAsync()
        {
            ListVisible = !ListVisible;
            await Task.FromResult(true);
        }
    }
}
