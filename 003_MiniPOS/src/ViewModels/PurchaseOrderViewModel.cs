/*
 * Drives the screen where a purchase from a supplier is reviewed, discounted, saved and optionally
 * printed. InitializeAsync takes the product lines and suppliers passed in by navigation and
 * computes the totals. The discount popup and the supplier list send their results back through
 * MessagingCenter subscriptions set up in the constructor. Each time a line, discount or received
 * amount changes, CalculateTotalMoney and RecalculateReturnMoney recompute the shown money values.
 * Saving writes the order header, then its detail rows, then links them and raises stock, and may
 * finish with a receipt print. Store and printer settings load in the background and are awaited
 * before initialization uses them.
 */
using AutoMapper;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Interfaces;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Base;
using MiniPOS.ViewModels.Managements;
using MiniPOS.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Bluetooth.Xamarin.Abstractions;
using MiniPOS.AppSettings;
using MiniPOS.Services;

namespace MiniPOS.ViewModels
{
    public class PurchaseOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the undiscounted sum of all lines; CalculateTotalMoney rebuilds it
        /// from ProductInPurchaseOrders.
        /// </summary>
        private float _totalPrice = 0;
        private float _deductMoney = 0;
        private Supplier _selectedSupplier;
        private float _receivedMoney = 0;
        private float _returnMoney = 0;
        private string _creator;
        private string _notes;
        private bool _isChecked;
        bool _isSaveEnable;
        ObservableCollection<Supplier> _suppliers;
        private readonly IPurchaseOrderService _purchaseorderService;
        private readonly IPurchaseOrderDetailService _purchaseorderDetailService;
        private readonly ISettingsService _settingsService;
        private readonly IProductService _productService;
        /// <summary>
        /// Stays a default instance until LoadSettings replaces it with the stored JSON, so VAT,
        /// store owner and shop info come from defaults until then.
        /// </summary>
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();

        ObservableCollection<ProductInPurchaseOrder> _productsInPurchaseOrder = new ObservableCollection<ProductInPurchaseOrder>();
        
        /// <summary>
        /// Starts as a cash discount; the discount popup replaces this whole object through the
        /// "PopupDiscountInfo" message.
        /// </summary>
        PopupDiscountInfo _popupDiscountInfo = new PopupDiscountInfo()
        {
            DiscountType = DiscountType.Cash
        };
        private float _finalPrice;
        private string _taxAmountStr;
        private int _listViewHeight;
        private bool _allowInputReceivedMoney = true;
        /// <summary>
        /// Holds the background settings load started in the constructor, so InitializeAsync can
        /// await it before reading PrinterSettings.
        /// </summary>
        private readonly Task _settingsLoaded;

        public PurchaseOrderViewModel(IPurchaseOrderService purchaseorderService,
                                      IPurchaseOrderDetailService purchaseorderDetailService,
                                      IProductService productService,
                                      ISettingsService settingsService,
                                      IMapper mapper)
        {
            _purchaseorderService = purchaseorderService;
            _purchaseorderDetailService = purchaseorderDetailService;
            _productService = productService;
            _settingsService = settingsService;
            Mapper = mapper;

            IsSaveEnable = true;

            // Unsubscribing this instance first keeps one registration per key, so a single
            // message cannot run the handler twice for the same view model.
            MessagingCenter.Unsubscribe<PopupDiscountInfo>(this, "PopupDiscountInfo");
            MessagingCenter.Subscribe<PopupDiscountInfo>(this, "PopupDiscountInfo", args =>
            {
                // The handler is moved onto the main thread because it changes bound properties.
                // It replaces the discount, resets FinalPrice to the undiscounted total, and then
                // applies the new discount.
                Device.BeginInvokeOnMainThread(() =>
                {
                    PopupDiscountInfo = args;
                    CalculateTotalMoney();
                    RecalculateReturnMoney();
                });
            });

            // Receives the supplier picked on the supplier list that OpenSupplierCommandAsync
            // opens.
            MessagingCenter.Unsubscribe<Supplier>(this, Settings.SelectedSupplierPurchaseOrderView);
            MessagingCenter.Subscribe<Supplier>(this, Settings.SelectedSupplierPurchaseOrderView, args =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    SelectedSupplier = args;
                    IsBusy = false;
                });
            });

            // The constructor does not wait for this load. StoreSettings and PrinterSettings keep
            // their default instances until it completes, so VAT and print options read before
            // then come from those defaults. InitializeAsync waits for it.
            _settingsLoaded = Task.Run(async () =>
            {
                await LoadSettings();
            });
        }

        public ObservableCollection<ProductInPurchaseOrder> ProductInPurchaseOrders
        {
            get
            {
                return _productsInPurchaseOrder;
            }
            set
            {
                _productsInPurchaseOrder = value;
                RaisePropertyChanged(() => ProductInPurchaseOrders);
            }
        }


        public bool IsSaveEnable
        {
            get { return _isSaveEnable; }
            set { _isSaveEnable = value; RaisePropertyChanged(() => IsSaveEnable); }
        }

        public PopupDiscountInfo PopupDiscountInfo
        {
            get
            {
                return _popupDiscountInfo;
            }
            set
            {
                // Does not raise PropertyChanged, because the discount is only read inside
                // calculations that notify their own results.
                _popupDiscountInfo = value;
            }
        }

        public ObservableCollection<Supplier> Suppliers
        {
            get { return _suppliers; }
            set
            {
                _suppliers = value;
                RaisePropertyChanged(() => Suppliers);
            }
        }

        public float FinalPrice
        {
            get { return _finalPrice; }
            set
            {
                // Besides its own notifications, this keeps the tax text in step with the price.
                // For example, FinalPrice 180 with VAT 20 gives 180 * 20 / 100 = 36 formatted into
                // TaxAmountStr.
                _finalPrice = value;
                RaisePropertyChanged(() => FinalPrice);
                RaisePropertyChanged(() => FinalPriceStr);
                RaisePropertyChanged(() => TaxAmount);
                TaxAmountStr = CurrencyHelpers.FormatPriceWithoutSymbol(FinalPrice * StoreSettings.VAT / 100);
            }
        }

        public string FinalPriceStr
        {
            get { return CurrencyHelpers.FormatPriceWithoutSymbol(FinalPrice); }

        }
        
        public bool AllowInputReceivedMoney
        {
            get { return _allowInputReceivedMoney; }
            set
            {
                // RecalculateReturnMoney turns this off when the payable amount truncates to zero,
                // and turns it back on otherwise.
                _allowInputReceivedMoney = value;
                RaisePropertyChanged(() => AllowInputReceivedMoney);
            }
        }

        /// <summary>
        /// Total Price without discount
        /// </summary>
        public float PurchaseTotalPrice
        {
            get { return _totalPrice; }
            set
            {
                _totalPrice = value;
                RaisePropertyChanged(() => PurchaseTotalPrice);
                RaisePropertyChanged(() => PurchaseTotalPriceStr);
            }
        }

        /// <summary>
        /// Total PDV
        /// </summary>
        public float TaxAmount
        {
            // Derived on every read from FinalPrice and the store VAT percentage rather than
            // stored, so it follows any discount already folded into FinalPrice.
            get { return FinalPrice * (StoreSettings.VAT / 100); }
        }

        public string TaxAmountStr
        {
            get { return _taxAmountStr; }
            set
            {
                _taxAmountStr = value;
                RaisePropertyChanged(() => TaxAmountStr);
            }
        }

        public string PurchaseTotalPriceStr // used to diplay TotalPrice formatted 
        {
            get { return CurrencyHelpers.FormatPriceWithoutSymbol(PurchaseTotalPrice); }
        }

        public float DeductMoney
        {
            get { return _deductMoney; }
            set
            {
                _deductMoney = value;
                RaisePropertyChanged(() => DeductMoney);
                RaisePropertyChanged(() => DeductMoneyStr);
            }
        }

        public string DeductMoneyStr // used to diplay DeductMoney formatted 
        {
            get { return CurrencyHelpers.FormatPriceWithoutSymbol(DeductMoney); }

        }

        public float ReturnMoney
        {
            get { return _returnMoney; }
            set
            {
                _returnMoney = value;
                RaisePropertyChanged(() => ReturnMoney);
                RaisePropertyChanged(() => ReturnMoneyStr);
            }
        }

        public string ReturnMoneyStr // used to diplay ReturnMoney formatted 
        {
            get
            {
                return CurrencyHelpers.FormatPriceWithoutSymbol(ReturnMoney);
            }
        }

        public float ReceivedMoney
        {
            get { return _receivedMoney; }
            set
            {
                _receivedMoney = value;
                RaisePropertyChanged(() => ReceivedMoney);
                RaisePropertyChanged(() => ReceivedMoneyStr);
            }
        }

        public string ReceivedMoneyStr // used to diplay ReceivedMoney formatted 
        {
            get
            {
                return CurrencyHelpers.FormatPriceWithoutSymbol(ReceivedMoney);
            }
        }

        public Supplier SelectedSupplier
        {
            get { return _selectedSupplier; }
            set
            {
                _selectedSupplier = value;
                RaisePropertyChanged(() => SelectedSupplier);
            }
        }

        public string Creator
        {
            get { return _creator; }
            set
            {
                _creator = value;
                RaisePropertyChanged(() => Creator);
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; RaisePropertyChanged(() => IsChecked); }
        }

        public int ListViewHeight
        {
            get
            {
                return _listViewHeight;
            }
            set
            {
                _listViewHeight = value;
                RaisePropertyChanged(() => ListViewHeight);
            }
        }
        
        /// <summary>
        /// Sizes the list to fit every line with no scrolling: line count times a per-device row
        /// height. For example, 3 lines on a phone give 3 * 60 = 180. Desktop, TV and Watch leave
        /// the row height at its default of 0, which gives a height of 0. An empty list leaves
        /// ListViewHeight at its previous value.
        /// </summary>
        private void CalculateListViewHeight()
        {
            if (ProductInPurchaseOrders.Any())
            {
                int itemHeight = default;
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone: itemHeight = 60;
                        break;
                    case TargetIdiom.Tablet: itemHeight = 100;
                        break;
                    case TargetIdiom.Desktop:
                        break;
                    case TargetIdiom.TV:
                        break;
                    case TargetIdiom.Watch:
                        break;
                }

                // The assignment is moved to the main thread because this method is also called
                // from the background task in InitializeAsync.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListViewHeight = ProductInPurchaseOrders.Count() * itemHeight;
                });
            }
        }

        public SfListView ProductInPurchaseOrderListView { get; set; }



        /// <summary>
        /// Applies the current discount to PurchaseTotalPrice and derives the payable and change
        /// amounts. A percentage discount is taken from the total, while a cash discount is used as
        /// is. For example, a total of 200 with 10 percent gives DeductMoney 20 and FinalPrice 180,
        /// and a received amount of 200 then gives ReturnMoney 20. It expects CalculateTotalMoney
        /// to have set PurchaseTotalPrice first.
        /// </summary>
        public void RecalculateReturnMoney()
        {
            if (PopupDiscountInfo.DiscountType == DiscountType.Percentage)
            {
                DeductMoney = PurchaseTotalPrice * PopupDiscountInfo.Percentage / 100;
            }
            else
            {
                DeductMoney = PopupDiscountInfo.DiscountAmount;
            }

            FinalPrice = PurchaseTotalPrice - DeductMoney;

            // Change is only recomputed once some money has been entered; with nothing received,
            // ReturnMoney keeps its last value.
            if (ReceivedMoney > 0)
            {
                ReturnMoney = ReceivedMoney - FinalPrice;
            }

            // The cast truncates toward zero, so any FinalPrice above -1 and below 1, such as 0.5,
            // counts as nothing to pay. Received money and change are then cleared and input is
            // locked.
            if ((int)FinalPrice == 0)
            {
                ReceivedMoney = 0;
                ReturnMoney = 0;
                AllowInputReceivedMoney = false;
            }
            else
            {
                AllowInputReceivedMoney = true;
            }
        }

        /// <summary>
        /// Rebuilds the undiscounted total from the current lines, so changes to lines in place are
        /// picked up. It sets FinalPrice to that total without a discount, so callers that need the
        /// discount follow it with RecalculateReturnMoney.
        /// </summary>
        public void CalculateTotalMoney()
        {
            PurchaseTotalPrice = 0;
            foreach (var item in ProductInPurchaseOrders)
            {
                // Each addition goes through the property setter, so change notifications fire
                // once per line.
                PurchaseTotalPrice += item.PurchaseTotalPrice;
            }
            FinalPrice = PurchaseTotalPrice;
        }

        /// <summary>
        /// Saving needs a supplier. The warning alert is started without being awaited, so false
        /// comes back right away while the dialog shows.
        /// </summary>
        bool Validate()
        {
            if (SelectedSupplier == null)
            {
                DialogService.ShowAlertAsync(AppResources.SupplierSelectWarning, AppResources.Warning, AppResources.DialogOk);
                return false;
            }

            return true;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Cleared here and set again only at the end of a successful save.
            App.IsOrderCompleted = false;
            await _settingsLoaded;

            // Runs on a background thread once settings are ready. Only navigation data of type
            // PurchaseOrderInfo fills the lines, totals and suppliers; any other argument only
            // sets the print flag.
            await Task.Run(() =>
            {
                if (navigationData is PurchaseOrderInfo poInfo)
                {
                    ProductInPurchaseOrders = poInfo.ProductInPurchaseOrder;
                    CalculateListViewHeight();
                    // Only the undiscounted total is computed here; no discount is applied at
                    // load.
                    CalculateTotalMoney();
                    Suppliers = poInfo.Suppliers;
                    SelectedSupplier = poInfo.SelectedSupplier;
                }
                // Reads the print-copy flag from the loaded PrinterSettings.
                IsChecked = PrinterSettings.IsEnablePrintCopy;
            });
        }


        /// <summary>
        /// Looks up the first stored record of each setting type and deserializes its Data JSON. If
        /// the list is null or a type is missing, the default instance stays in place.
        /// </summary>
        async Task LoadSettings()
        {
            var dbSettings = (await _settingsService.GetAllSettingsAsync());

            if (dbSettings != null)
            {
                var settings = dbSettings.FirstOrDefault(x => x.SettingType == (int)SettingType.StoreSetting);
                var printerSetting = dbSettings.FirstOrDefault(x => x.SettingType == (int)SettingType.PrinterSetting);

                if (settings != null)
                {
                    StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(settings.Data);
                }
                if (printerSetting != null)
                {
                    PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(printerSetting.Data);
                }
            }
        }



        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command.
        /// </summary>
        public ICommand CancelPurchaseOrderCommand => new Command(async () => await CancelPurchaseOrderAsync());
        public ICommand SavePurchaseOrderCommand => new Command(async () => await SavePurchaseOrderAsync());

        /// <summary>
        /// Discards the purchase after confirmation and notifies the view
        /// </summary>
        /// <returns></returns>
        async Task CancelPurchaseOrderAsync()
        {
            if (await DialogService.ShowConfirmedAsync(AppResources.ConfirmDiscardPurchase, AppResources.LegalInfo, AppResources.DialogOk, AppResources.Cancel))
            {
                // Tells listeners on PurchaseOrderItemsChanged that the purchase was dropped
                // before this page leaves the back stack. Declining the confirmation changes
                // nothing.
                MessagingCenter.Send(new FooterSummary { IsCancel = true }, Settings.PurchaseOrderItemsChanged);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
        }

        /// <summary>
        /// Saves in a fixed order: validate, build the header from the current totals, save the
        /// header, save the detail rows, attach the rows to the header and update it, then increase
        /// stock. Printing, the success toast and leaving the page come last.
        /// </summary>
        async Task SavePurchaseOrderAsync()
        {
            if (!Validate())
            {
                return;
            }

            IsBusy = true;

            // The total is summed again from the lines here instead of being read from
            // PurchaseTotalPrice, so it matches the rows being saved.
            float totalPrice = 0;

            foreach (var item in ProductInPurchaseOrders)
            {
                totalPrice += item.PurchaseTotalPrice;
            }

            // Discount and tax come from the values currently on screen. The supplier is attached
            // as a stub that carries only its Id. Creator is taken from the store owner in
            // settings, not from the Creator property.
            PurchaseOrder purchaseorder = new PurchaseOrder
            {
                Id = Generator.GenerateKey(),
                PurchaseOrderNumber = Generator.GenerateOrderNo(),
                PurchaseOrderDate = DateTimeHelpers.GetDate(),
                SupplierId = SelectedSupplier.Id,
                PurchaseTotalPrice = totalPrice,
                PurchaseDiscount = DeductMoney,
                TaxAmount = TaxAmount,
                Supplier = new Supplier { Id = SelectedSupplier.Id },
                PurchaseDiscountType = (int)PopupDiscountInfo.DiscountType,
                Creator = StoreSettings?.StoreOwner,
                Notes = Notes
            };

            // The header is saved with an empty detail list. The real rows are attached only after
            // they have been saved on their own.
            purchaseorder.PurchaseOrderDetails = new List<PurchaseOrderDetail>();


            var purchaseorderDetails = new List<PurchaseOrderDetail>();
            foreach (var item in ProductInPurchaseOrders)
            {
                // Each line becomes a detail row with a new key. Product and unit are stubs that
                // carry only their Ids, and the line's price and quantity are copied across.
                purchaseorderDetails.Add(new PurchaseOrderDetail
                {
                    Id = Generator.GenerateKey(),
                    ProductId = item.Id,
                    UnitId = item.UnitId,
                    Product = new Product
                    {
                        Id = item.Id
                    },
                    Unit = new Unit()
                    {
                        Id = item.UnitId
                    },
                    PurchasePrice = item.PurchasePrice,
                    PurchaseQuantity = item.PurchaseQuantity,
                });
            }


            // Insert new records

            await _purchaseorderService.SavePurchaseOrderAsync(purchaseorder);
            await _purchaseorderDetailService.SavePurchaseOrderDetailAsync(purchaseorderDetails);

            // After both inserts, the saved detail rows are attached to the header so the service
            // can store the link.
            purchaseorder.PurchaseOrderDetails = purchaseorderDetails;
            await _purchaseorderService.UpdateOrderWithDetails(purchaseorder);

            //update stock balance
            var balanceItems = ProductInPurchaseOrders.Select(x => new StockBalanceItem()
            {
                Id = Generator.GenerateKey(),
                ProductId = x.Id,
                UnitId = x.UnitId,
                Quantity = x.PurchaseQuantity,
                UpdateType = UpdateType.Increase
            }).ToList();
            // Each purchased line increases stock for its product and unit by the purchased
            // quantity.
            await _productService.UpdateStockBalanceAsync(balanceItems);

            // When printing is checked, the receipt prints after the data is stored, asking for
            // confirmation first if the printer settings request it.
            if (IsChecked) // Print receipt
            {
                if (PrinterSettings.IsEnableConfirmBeforePrint)
                {
                    if (await DialogService.ShowConfirmedAsync(AppResources.ConfirmPrintOut,
                        AppResources.LegalInfo,
                        "OK", "Cancel"))
                    {
                        await PrintBill(purchaseorder);
                    }
                }
                else
                {
                    await PrintBill(purchaseorder);
                }
            }

            IsBusy = false;
            // Marks the order as finished for other code reading App.IsOrderCompleted, and then
            // the page is removed from the back stack.
            App.IsOrderCompleted = true;
            DialogService.ShowToast(AppResources.PurchaseSuccess, 3000);
            await NavigationService.RemoveLastFromBackStackAsync();
        }



        public async Task OpenDiscountView()
        {
            // Gives the popup the undiscounted total so it can check or preview the discount. The
            // popup's result comes back through the "PopupDiscountInfo" subscription.
            PopupDiscountInfo.TotalMoney = PurchaseTotalPrice;
            await NavigationService.NavigateToPopupAsync<PopupDiscountViewModel>(PopupDiscountInfo);
        }

        #region Update and delete item from list

        public ICommand UpdateItemCommand => new Command(async () => await UpdateItemAsync());
        /// <summary>
        /// ItemIndex must point to an existing line; ElementAt throws when it is past the end. The
        /// popup edits a copy, so the line is unchanged until the edit is confirmed.
        /// </summary>
        public async Task UpdateItemAsync()
        {
            if (ItemIndex >= 0)
            {
                var selectedItem = ProductInPurchaseOrders.ElementAt(ItemIndex);

                var itemToUpdate = new ProductInPurchaseOrder
                {
                    Id = selectedItem.Id,
                    Name = selectedItem.Name,
                    PurchaseQuantity = selectedItem.PurchaseQuantity,
                    PurchasePrice = selectedItem.PurchasePrice,
                    UnitId = selectedItem.UnitId
                };

                PopupUpdateItemInPurchaseOrderView popupView = await NavigationService.NavigateToPopupAsync<PopupUpdateItemInPurchaseOrderViewModel>(itemToUpdate) as PopupUpdateItemInPurchaseOrderView;
                // Runs when the popup closes. Only a confirmed edit copies quantity and price back
                // and recomputes the totals. The swipe is reset and the popup is popped in every
                // case.
                popupView.CloseButtonEventHandler += (sender, obj) =>
                {
                    if (!((PopupUpdateItemInPurchaseOrderView)sender).IsCancel)
                    {
                        ProductInPurchaseOrder updatedItem = ((PopupUpdateItemInPurchaseOrderView)sender).PopupResult;
                        // The swiped line receives the edit, also when another line has the same
                        // product.
                        if (selectedItem != null)
                        {
                            selectedItem.PurchaseQuantity = updatedItem.PurchaseQuantity;
                            selectedItem.PurchasePrice = updatedItem.PurchasePrice;
                            CalculateTotalMoney();
                            RecalculateReturnMoney();
                        }
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ProductInPurchaseOrderListView.ResetSwipe(false);
                    });

                    PopupNavigation.Instance.PopAsync(true); // Close popup
                };
                // Awaiting the page's close task keeps this command running until the popup is
                // gone.
                await popupView.PageClosedTask;
            }
        }

        public ICommand DeleteItemInPurchaseOrderCommand => new Command(async () => await DeleteItemInPurchaseOrderAsync());

        /// <summary>
        /// Removes the swiped line after the user confirms, using its name in the prompt, and then
        /// recomputes height and money. If the list ends up empty, saving is turned off; declining
        /// only closes the swipe.
        /// </summary>
        async Task DeleteItemInPurchaseOrderAsync()
        {
            if (ItemIndex >= 0)
            {
                var item = ProductInPurchaseOrders.ElementAt(ItemIndex);
                if (item != null)
                {
                    if (await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, item.Name), AppResources.LegalInfo, "OK", "Cancel"))
                    {
                        ProductInPurchaseOrders.Remove(item);
                        CalculateListViewHeight();
                        CalculateTotalMoney();
                        RecalculateReturnMoney();
                        // Resetting the index stops a later update or delete from acting on a
                        // position that has shifted.
                        ItemIndex = -1;
                        if (!ProductInPurchaseOrders.Any())
                        {
                            IsSaveEnable = false;
                        }
                    }
                    else
                    {
                        ProductInPurchaseOrderListView?.ResetSwipe(false);
                    }
                }
            }
        }

        #endregion

        public ICommand OpenSupplierCommand => new Command(async () => await OpenSupplierCommandAsync());
        public IMapper Mapper { get; }

        async Task OpenSupplierCommandAsync()
        {
            // Passes the current supplier to the list. The chosen supplier comes back through the
            // SelectedSupplierPurchaseOrderView subscription.
            await NavigationService.NavigateToAsync<SuppliersViewModel>(SelectedSupplier);
        }



        /// <summary>
        /// Prints the receipt over the configured printer connection
        /// </summary>
        /// <param name="purchaseOrder"></param>
        /// <returns></returns>
        async Task PrintBill(PurchaseOrder purchaseOrder)
        {
            // Purchase lines are recast as sale-order lines and mapped to their DTO, so the
            // receipt printing can reuse the sale bill layout.
            var saleOrderDto = Mapper.Map<List<ProductInSaleOrderDto>>(ProductInPurchaseOrders.Select(x => new ProductInSaleOrder
            {
                Name = x.Name,
                Quantity = x.PurchaseQuantity,
                Price = x.PurchasePrice
            }).ToList());

            var billInfo = new BillInfo
            {
                Products = saleOrderDto,
                DeductMoney = DeductMoney,
                ReceivedMoney = ReceivedMoney,
                ShopInfo = new ShopInfo
                {
                    CompanyName = StoreSettings?.CompanyName,
                    CompanyAddress = StoreSettings?.CompanyAddress,
                    ShopName = StoreSettings?.StoreName,
                    ShopAddress = StoreSettings?.StoreAddress,
                    PhoneNumber = StoreSettings?.Mobile,
                    TaxNumber = StoreSettings?.TaxNumber,
                    BusinessUnitCode = StoreSettings?.BusinessUnitCode,
                },
                OrderDate = purchaseOrder.PurchaseOrderDateValue,
                ReceiptHeader = PrinterSettings.PurchaseOrderHeader,
                ReceiptFooter = string.Empty,
                PrinterSettings = PrinterSettings
            };

            // The connection type picks the channel: network uses the IP address and port, serial
            // port uses the default device, and any other type falls through to Bluetooth. A
            // failed network or serial print shows an alert with the printer's Greska value.
            if (PrinterSettings.ConnectionType == ConnectionType.Network)
            {
                var printer = DependencyService.Get<IPrinterNetwork>();
                var success = await printer.Print(PrinterSettings.IpAddress, PrinterSettings.Port, billInfo);
                if (!success)
                {
                    await DialogService.ShowAlertAsync($"Nije moguće štampati, greška {printer.Greska}", "Greška kod štampe", "Ok");
                }
                return;
            }
            else if (PrinterSettings.ConnectionType == ConnectionType.SerialPort)
            {
                var printer = DependencyService.Get<IPrinterSerialPort>();
                var success = await printer.Print(PrinterSettings.DefaultDevice, billInfo);
                if (!success)
                {
                    await DialogService.ShowAlertAsync($"Nije moguće štampati, greška {printer.Greska}", "Greška kod štampe", "Ok");
                }
                return;
            }

            var adapter = App.BluetoothAdapter;

            // Tries to switch Bluetooth on. If it is still off afterwards, nothing prints and no
            // message is shown.
            if (!adapter.IsBluetoothTurnOn)
                adapter.Enable();

            if (adapter.IsBluetoothTurnOn)
            {
                // Only the Bluetooth path catches exceptions; a failure shows its message in an
                // alert rather than ending the save.
                try
                {
                    var success = await adapter.Print(PrinterSettings?.DefaultDevice, billInfo);

                    if (!success)
                    {
                        await DialogService.ShowAlertAsync(AppResources.PrintError, AppResources.Warning, "OK");
                    }
                }
                catch (Exception e)
                {
                    await DialogService.ShowAlertAsync("Greška " + e.Message, AppResources.Warning, "OK");
                }
            }
        }
    }
}
