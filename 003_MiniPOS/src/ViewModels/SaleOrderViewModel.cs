/*
 * Runs the checkout of a bill whose lines, customers and operator come from MainView in an
 * OrderInfo. CalculateTotalMoney sets TotalPrice and resets FinalPrice to it, and
 * RecalculateReturnMoney then applies the bill discount and derives the change. Every change to
 * the lines or the discount calls both, in that order, which keeps the money values in step. The
 * discount and the customer come back from their pages as MessagingCenter messages. Saving stores
 * the order with its lines, payment and stock changes, fiscalizes it, prints when chosen, tells
 * MainView to clear its bill and leaves the page.
 */
using Bluetooth.Xamarin.Abstractions;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using Fiskalizacija;
using Fiskalizacija.Services;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Interfaces;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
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

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Checkout of the bill built on MainView: payment, received money and change, a discount on
    /// the whole bill and a customer; saving stores the order, fiscalizes it and prints the receipt.
    /// </summary>
    public class SaleOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Money is held as float; each setter below raises the change of the number and, where one
        /// exists, of its formatted string.
        /// </summary>
        private float _totalPrice;
        private float _deductMoney;
        private float _finalPrice;
        private float _receivedMoney;
        private float _returnMoney;
        /// <summary>
        /// Whether the receipt is printed on save; InitializeAsync copies it from the printer's
        /// print-copy setting.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// Cleared while saving and whenever the bill has no lines, so a second tap cannot save
        /// twice.
        /// </summary>
        private bool _isSaveEnable = true;
        private bool _allowInputReceivedMoney = true;
        private Customer _selectedCustomer;
        private PaymentViewModel _selectedPayment;
        private ObservableCollection<Customer> _customers;
        private ObservableCollection<ProductInSaleOrder> _productsInSaleOrder = new ObservableCollection<ProductInSaleOrder>();
        private readonly IOrderService _orderService;
        private readonly IOrderDetailService _orderDetailService;
        private readonly IOrderPaymentService _orderPaymentService;
        private readonly IProductService _productService;
        private readonly ISettingsService _settingsService;
        private readonly IFiskalizacijaManager _fiskalizacijaManager;
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();

        /// <summary>
        /// Starts as a cash discount; RecalculateReturnMoney reads DiscountType to treat the value
        /// as a percentage or as an amount.
        /// </summary>
        PopupDiscountInfo _popupDiscountInfo = new PopupDiscountInfo()
        {
            DiscountType = DiscountType.Cash
        };

        public SaleOrderViewModel(IOrderService orderService,
                                  IOrderDetailService orderDetailService,
                                  IOrderPaymentService orderPaymentService,
                                  IProductService productService,
                                  ISettingsService settingsService,
                                  IFiskalizacijaManager fiskalizacijaManager)
        {
            _orderService = orderService;
            _orderDetailService = orderDetailService;
            _orderPaymentService = orderPaymentService;
            _productService = productService;
            _settingsService = settingsService;
            _fiskalizacijaManager = fiskalizacijaManager;

            // Payment methods by their fiscal codes; a Transaction (wire transfer) bill carries the buyer.
            Payments = new ObservableCollection<PaymentViewModel>
            {
                new PaymentViewModel { Id = (int)PaymentMethodEnum.Cash, Name = "Gotovina" },
                new PaymentViewModel { Id = (int)PaymentMethodEnum.Card, Name = "Kartica" },
                new PaymentViewModel { Id = (int)PaymentMethodEnum.Transaction, Name = "Virman" }
            };
            // The first entry, cash, is preselected, so Validate fails on payment only if the
            // binding sets it to null.
            _selectedPayment = Payments.First();

            // Unsubscribing first keeps this instance from holding two handlers for the message.
            MessagingCenter.Unsubscribe<PopupDiscountInfo>(this, "PopupDiscountInfo");
            MessagingCenter.Subscribe<PopupDiscountInfo>(this, "PopupDiscountInfo", args =>
            {
                // Handlers run on the main thread because they change bound properties.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The whole discount object is replaced, then the totals are rebuilt:
                    // CalculateTotalMoney resets FinalPrice to TotalPrice, and
                    // RecalculateReturnMoney subtracts the new discount.
                    PopupDiscountInfo = args;
                    CalculateTotalMoney();
                    RecalculateReturnMoney();
                });
            });

            MessagingCenter.Unsubscribe<Customer>(this, Settings.SelectedCustomerSaleOrderView);
            MessagingCenter.Subscribe<Customer>(this, Settings.SelectedCustomerSaleOrderView, args =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A customer sent under this message key replaces the selected one.
                    SelectedCustomer = args;
                });
            });
        }

        /// <summary>
        /// Set from the view; it is used only to close the swipe of a row after an edit or a
        /// refused delete.
        /// </summary>
        public SfListView ProductInSaleOrderListView { get; set; }

        public Operater SelectedOperater { get; set; }

        /// <summary>
        /// Three fixed payment methods; each Id is the PaymentMethodEnum value cast to int, and the
        /// order and its payment store it.
        /// </summary>
        public ObservableCollection<PaymentViewModel> Payments { get; }

        public ObservableCollection<ProductInSaleOrder> ProductInSaleOrders
        {
            get { return _productsInSaleOrder; }
            set { _productsInSaleOrder = value; RaisePropertyChanged(() => ProductInSaleOrders); }
        }

        public ObservableCollection<Customer> Customers
        {
            get { return _customers; }
            set { _customers = value; RaisePropertyChanged(() => Customers); }
        }

        public Customer SelectedCustomer
        {
            get { return _selectedCustomer; }
            set { _selectedCustomer = value; RaisePropertyChanged(() => SelectedCustomer); }
        }

        public PaymentViewModel SelectedPayment
        {
            get { return _selectedPayment; }
            set { _selectedPayment = value; RaisePropertyChanged(() => SelectedPayment); }
        }

        public PopupDiscountInfo PopupDiscountInfo
        {
            get { return _popupDiscountInfo; }
            // The setter raises no change notification; callers recompute the totals themselves.
            set { _popupDiscountInfo = value; }
        }

        /// <summary>
        /// Sum of the lines after their own discounts, before the discount on the whole bill.
        /// </summary>
        public float TotalPrice
        {
            get { return _totalPrice; }
            set
            {
                _totalPrice = value;
                RaisePropertyChanged(() => TotalPrice);
                RaisePropertyChanged(() => TotalPriceStr);
            }
        }

        public string TotalPriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(TotalPrice);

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

        public string DeductMoneyStr => CurrencyHelpers.FormatPriceWithoutSymbol(DeductMoney);

        public float FinalPrice
        {
            get { return _finalPrice; }
            set
            {
                _finalPrice = value;
                RaisePropertyChanged(() => FinalPrice);
                RaisePropertyChanged(() => FinalPriceStr);
            }
        }

        public string FinalPriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(FinalPrice);

        /// <summary>
        /// VAT held in the line prices, which include it.
        /// </summary>
        public float TaxAmount => ProductInSaleOrders.Sum(x => x.TotalTax);

        /// <summary>
        /// Setting it leaves ReturnMoney as it is; the change is only recomputed by
        /// RecalculateReturnMoney.
        /// </summary>
        public float ReceivedMoney
        {
            get { return _receivedMoney; }
            set
            {
                _receivedMoney = value;
                RaisePropertyChanged(() => ReceivedMoney);
            }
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

        public string ReturnMoneyStr => CurrencyHelpers.FormatPriceWithoutSymbol(ReturnMoney);

        public bool AllowInputReceivedMoney
        {
            get { return _allowInputReceivedMoney; }
            set { _allowInputReceivedMoney = value; RaisePropertyChanged(() => AllowInputReceivedMoney); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; RaisePropertyChanged(() => IsChecked); }
        }

        public bool IsSaveEnable
        {
            get { return _isSaveEnable; }
            set { _isSaveEnable = value; RaisePropertyChanged(() => IsSaveEnable); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Set back to true only at the end of a completed save.
            App.IsOrderCompleted = false;
            // Settings load first because IsChecked below reads PrinterSettings.
            await LoadSettings();

            // Other navigation data keeps the current lines, customers and operator; only the
            // totals are rebuilt.
            if (navigationData is OrderInfo orderInfo)
            {
                // The lines stay the collection MainView holds, so edits here show there too.
                ProductInSaleOrders = orderInfo.ProductInSaleOrder ?? new ObservableCollection<ProductInSaleOrder>();
                Customers = orderInfo.Customers;
                SelectedCustomer = orderInfo.SelectedCustomer;
                // Without an operator in the OrderInfo, the default operator from Settings is
                // used.
                SelectedOperater = orderInfo.SelectedOperater ?? Settings.DefaultOperater;
            }
            CalculateTotalMoney();
            RecalculateReturnMoney();
            // An empty bill cannot be saved.
            IsSaveEnable = ProductInSaleOrders.Any();
            IsChecked = PrinterSettings.IsEnablePrintCopy;
        }

        async Task LoadSettings()
        {
            // A missing row keeps the default settings object.
            var store = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            if (store != null)
            {
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(store.Data);
            }
            var printer = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.PrinterSetting);
            if (printer != null)
            {
                PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(printer.Data);
            }
        }

        public void CalculateTotalMoney()
        {
            // Example: lines of 30 and 70 give TotalPrice 100.
            TotalPrice = ProductInSaleOrders.Sum(x => x.TotalPrice);
            // FinalPrice holds no bill discount until RecalculateReturnMoney runs, which is why
            // this class always calls the two together.
            FinalPrice = TotalPrice;
        }

        /// <summary>
        /// Applies the bill discount to the total and computes the change from the money received;
        /// with nothing received the change stays as it was.
        /// </summary>
        public void RecalculateReturnMoney()
        {
            // Example: TotalPrice 200 with 10 percent gives DeductMoney 20 and FinalPrice 180;
            // ReceivedMoney 200 then gives ReturnMoney 20.
            if (PopupDiscountInfo.DiscountType == DiscountType.Percentage)
            {
                DeductMoney = TotalPrice * PopupDiscountInfo.Percentage / 100;
            }
            else
            {
                DeductMoney = PopupDiscountInfo.DiscountAmount;
            }

            FinalPrice = TotalPrice - DeductMoney;

            if (ReceivedMoney > 0)
            {
                ReturnMoney = ReceivedMoney - FinalPrice;
            }

            // The cast truncates toward zero, so any FinalPrice between -1 and 1, such as 0.60,
            // counts as zero: received money and change are cleared, and their input is turned
            // off.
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

        public async Task OpenDiscountView()
        {
            // The popup gets the total before the bill discount; the result returns by the
            // PopupDiscountInfo message.
            PopupDiscountInfo.TotalMoney = TotalPrice;
            await NavigationService.NavigateToPopupAsync<PopupDiscountViewModel>(PopupDiscountInfo);
        }

        /// <summary>
        /// The current customer is passed only when it has an Id; otherwise the customer page gets
        /// null.
        /// </summary>
        public ICommand OpenCustomerCommand => new Command(async () => await NavigationService.NavigateToAsync<CustomersViewModel>(SelectedCustomer?.Id != null ? SelectedCustomer : null));

        #region Update and delete item from list

        public ICommand UpdateItemCommand => new Command(async () => await UpdateItemAsync());

        public async Task UpdateItemAsync()
        {
            // An ItemIndex below 0 means no row is chosen, and nothing happens.
            if (ItemIndex >= 0)
            {
                var selectedItem = ProductInSaleOrders.ElementAt(ItemIndex);
                // The popup edits a copy, so the line itself changes only when the popup is closed
                // without cancelling.
                var popupView = await NavigationService.NavigateToPopupAsync<PopupUpdateItemInSaleOrderViewModel>(new ProductInSaleOrder
                {
                    Id = selectedItem.Id,
                    Name = selectedItem.Name,
                    Code = selectedItem.Code,
                    Quantity = selectedItem.Quantity,
                    Price = selectedItem.Price,
                    Discount = selectedItem.Discount,
                    UnitId = selectedItem.UnitId,
                    StockBalanceQty = selectedItem.StockBalanceQty,
                    TaxId = selectedItem.TaxId,
                    TaxRate = selectedItem.TaxRate
                }) as PopupUpdateItemInSaleOrderView;
                // If the navigation does not return that popup view, there is nothing to wait for.
                if (popupView == null)
                    return;
                popupView.CloseButtonEventHandler += (sender, obj) =>
                {
                    if (!popupView.IsCancel)
                    {
                        var updatedItem = popupView.PopupResult;
                        // The edited copy is matched back by product Id; with two lines of the
                        // same Id, the first one is changed.
                        var existItem = ProductInSaleOrders.FirstOrDefault(x => x.Id == updatedItem.Id);
                        if (existItem != null)
                        {
                            // A quantity of 0 removes the line instead of keeping an empty one.
                            if (updatedItem.Quantity == 0)
                                ProductInSaleOrders.Remove(existItem);
                            else
                            {
                                // Only quantity, price and discount are copied back; the line
                                // keeps its name, code, unit and tax.
                                existItem.Quantity = updatedItem.Quantity;
                                existItem.Price = updatedItem.Price;
                                existItem.Discount = updatedItem.Discount;
                            }
                            CalculateTotalMoney();
                            RecalculateReturnMoney();
                            IsSaveEnable = ProductInSaleOrders.Any();
                        }
                    }

                    // The row's swipe is closed through the main thread whatever the popup result.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ProductInSaleOrderListView?.ResetSwipe(false);
                    });

                    // The popup is closed on every exit, cancelled or not; this call is not
                    // awaited.
                    PopupNavigation.Instance.PopAsync(true);
                };
                // UpdateItemAsync finishes only when the popup page has closed.
                await popupView.PageClosedTask;
            }
        }

        public ICommand DeleteItemInSaleOrderCommand => new Command(async () => await DeleteItemInSaleOrderAsync());

        async Task DeleteItemInSaleOrderAsync()
        {
            if (ItemIndex >= 0)
            {
                var item = ProductInSaleOrders.ElementAt(ItemIndex);
                // A refused confirmation only closes the row's swipe.
                if (await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, item.Name), AppResources.LegalInfo, AppResources.DialogOk, AppResources.Cancel))
                {
                    ProductInSaleOrders.Remove(item);
                    CalculateTotalMoney();
                    RecalculateReturnMoney();
                    // After the removal the index no longer points at a valid row, so it is reset
                    // to none.
                    ItemIndex = -1;
                    IsSaveEnable = ProductInSaleOrders.Any();
                }
                else
                {
                    ProductInSaleOrderListView?.ResetSwipe(false);
                }
            }
        }

        #endregion

        public ICommand CancelSaleOrderCommand => new Command(async () => await CancelSaleOrderAsync());
        public ICommand SaveSaleOrderCommand => new Command(async () => await SaveSaleOrderAsync());

        async Task CancelSaleOrderAsync()
        {
            // Only a confirmed discard clears the bill and leaves the page; otherwise nothing
            // changes.
            if (await DialogService.ShowConfirmedAsync(AppResources.ConfirmDiscardSale, AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                // The FooterSummary with IsCancel tells MainView to clear its bill before this
                // page is removed.
                MessagingCenter.Send(new FooterSummary { IsCancel = true }, Settings.SaleOrderItemsChanged);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
        }

        bool Validate()
        {
            // An empty bill fails without a message.
            if (!ProductInSaleOrders.Any())
                return false;
            if (SelectedPayment == null)
            {
                // The alert is not awaited, so Validate returns at once.
                DialogService.ShowAlertAsync("Izaberite način plaćanja", AppResources.Warning, AppResources.DialogOk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the order with its lines and its payment, takes the sold quantities off the stock,
        /// fiscalizes the order and prints the receipt; the bill on MainView is then emptied.
        /// </summary>
        public async Task SaveSaleOrderAsync()
        {
            // IsSaveEnable is cleared before any await and is not set back in this method, so a
            // repeated tap returns here; the method ends by leaving the page.
            if (!IsSaveEnable || !Validate())
                return;

            IsBusy = true;
            IsSaveEnable = false;

            // Cash is true for cash and card payments and false only for Transaction. The discount
            // stored is the computed DeductMoney with the type it came from, and a missing
            // customer leaves CustomerId null.
            var order = new Order
            {
                Id = Generator.GenerateKey(),
                OrderNumber = Generator.GenerateOrderNo(),
                OrderDate = DateTimeHelpers.GetDate(),
                TotalPrice = TotalPrice,
                Discount = DeductMoney,
                DiscountType = (int)PopupDiscountInfo.DiscountType,
                TaxAmount = TaxAmount,
                CustomerId = SelectedCustomer?.Id,
                Customer = SelectedCustomer,
                Creator = SelectedOperater?.Name,
                OperaterCode = SelectedOperater?.OperaterCode,
                BusinessUnitCode = StoreSettings.BusinessUnitCode,
                TcrCode = StoreSettings.TcrCode,
                Pib = StoreSettings.TaxNumber,
                Cash = SelectedPayment.Id != (int)PaymentMethodEnum.Transaction,
                IsOrder = false
            };

            var orderDetails = new List<OrderDetail>();
            // Each line reads its product from the product service in turn before its detail is
            // built.
            foreach (var item in ProductInSaleOrders)
            {
                orderDetails.Add(new OrderDetail
                {
                    Id = Generator.GenerateKey(),
                    OrderId = order.Id,
                    ProductId = item.Id,
                    UnitId = item.UnitId,
                    Product = await _productService.GetSimpleProductAsync(x => x.Id == item.Id),
                    Quantity = item.Quantity,
                    Price = item.Price,
                    Discount = item.Discount,
                    TaxRate = item.TaxRate,
                    TaxId = item.TaxId
                });
            }
            // A single payment of the selected type carries the whole FinalPrice.
            var orderPayments = new List<OrderPayment>
            {
                new OrderPayment
                {
                    Id = Generator.GenerateKey(),
                    OrderId = order.Id,
                    PaymentType = SelectedPayment.Id,
                    Amount = FinalPrice
                }
            };

            // The order is stored first, then its lines and payment; it is updated once the two
            // lists are attached to it.
            await _orderService.SaveOrderAsync(order);
            await _orderDetailService.SaveOrderDetailAsync(orderDetails);
            await _orderPaymentService.SaveOrderPaymentsAsync(orderPayments);
            order.OrderDetails = orderDetails;
            order.OrderPayments = orderPayments;
            await _orderService.UpdateOrderWithDetails(order);

            // One stock entry per line lowers the balance of that product and unit by the sold
            // quantity.
            await _productService.UpdateStockBalanceAsync(ProductInSaleOrders.Select(x => new StockBalanceItem
            {
                Id = Generator.GenerateKey(),
                ProductId = x.Id,
                UnitId = x.UnitId,
                Quantity = x.Quantity,
                UpdateType = UpdateType.Descrease
            }).ToList());

            // Fiscalization runs only after the sale and the stock are stored, so a failure here
            // shows an alert but keeps the sale.
            try
            {
                // The manager receives the store settings through InitSettings before each
                // fiscalization.
                _fiskalizacijaManager.InitSettings(StoreSettings);
                var odgovor = await _fiskalizacijaManager.FiskalizujAsync(order);
                // A null answer is neither marked offline nor reported.
                if (odgovor != null && odgovor.OffLine)
                {
                    // Without network only the IKOF is known; the bill is finished later from the
                    // list of offline bills.
                    order.IsOffLine = true;
                    await _orderService.UpdateOrderWithDetails(order);
                }
                else if (odgovor != null && !odgovor.Fiskalized)
                {
                    // A rejected answer shows the error message it carries.
                    await DialogService.ShowAlertAsync(AppResources.ErrorSendingDataToEfi + " \n" + odgovor.ErrorMessage, AppResources.Warning, "Ok");
                }
            }
            catch (Exception ex)
            {
                // An exception during fiscalization shows its message in the same way.
                await DialogService.ShowAlertAsync(AppResources.ErrorSendingDataToEfi + " \n" + ex.Message, AppResources.Warning, "Ok");
            }

            // Printing errors are shown but do not stop the rest of the save.
            if (IsChecked)
            {
                try
                {
                    // The print confirmation is asked only when the printer settings require it.
                    if (!PrinterSettings.IsEnableConfirmBeforePrint
                        || await DialogService.ShowConfirmedAsync(AppResources.ConfirmPrintOut, AppResources.LegalInfo, "OK", "Cancel"))
                    {
                        // PrintBill reads the current lines and DeductMoney, so it must run before
                        // the bill is cleared.
                        await PrintBill(order);
                    }
                }
                catch (Exception ex)
                {
                    await DialogService.ShowAlertAsync(AppResources.PrintError + " " + ex.Message, AppResources.Warning, "OK");
                }
            }

            IsBusy = false;
            // The same message as on cancel clears the bill on MainView once the sale is complete.
            MessagingCenter.Send(new FooterSummary { IsCancel = true }, Settings.SaleOrderItemsChanged);
            App.IsOrderCompleted = true;
            // App.IsOrderCompleted turns true only here, after the save has run through; a cancel
            // leaves it false.
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        /// <summary>
        /// Prints the original receipt of the order on the printer the settings name.
        /// </summary>
        async Task PrintBill(Order order)
        {
            // Demo mode chooses the demo software code and sets the receipt's Demo flag.
            var isTestModeEnable = StoreSettings?.Demo ?? false;
            // Lines come from the bill on screen rather than from the stored details.
            // ReceivedMoney and DeductMoney are the checkout values, and Duplikat false marks an
            // original. InvOrdNum is Broj when positive, else BrojNoCash. Payments are read from
            // order.OrderPayments, which SaveSaleOrderAsync sets before printing, and each amount
            // is turned from float to decimal.
            var bill = new BillInfo
            {
                Products = ProductInSaleOrders.Select(x => new ProductInSaleOrderDto
                {
                    Name = x.Name,
                    Quantity = x.Quantity,
                    Price = x.Price,
                    Discount = x.Discount,
                    TaxRate = x.TaxRate,
                    TaxId = x.TaxId
                }).ToList(),
                OrderDate = order.OrderDateValue,
                DeductMoney = DeductMoney,
                ReceivedMoney = ReceivedMoney,
                Duplikat = false,
                Demo = isTestModeEnable,
                OperaterCode = order.OperaterCode,
                OperaterName = order.Creator,
                ShopInfo = new ShopInfo
                {
                    CompanyName = StoreSettings?.CompanyName,
                    CompanyAddress = StoreSettings?.CompanyAddress,
                    ShopName = StoreSettings?.StoreName,
                    ShopAddress = StoreSettings?.StoreAddress,
                    PhoneNumber = StoreSettings?.Mobile,
                    TaxNumber = StoreSettings?.TaxNumber,
                    BusinessUnitCode = StoreSettings?.BusinessUnitCode,
                    TcrCode = StoreSettings?.TcrCode
                },
                ReceiptHeader = PrinterSettings.SaleOrderHeader,
                ReceiptFooter = PrinterSettings.SaleOrderFooter,
                PrinterSettings = PrinterSettings,
                Jikr = order.Jikr,
                Ikof = order.Ikof,
                OrderNo = order.OrderNumber,
                InvOrdNum = order.Broj > 0 ? order.Broj : order.BrojNoCash,
                SoftwareCode = isTestModeEnable ? FiskalKonstante.SoftwareCodeDemo : FiskalKonstante.SoftwareCode,
                PayInfos = order.OrderPayments.Select(x => new PayInfo
                {
                    Amt = (decimal)x.Amount,
                    Type = (PaymentMethodEnum)x.PaymentType
                }).ToList()
            };
            // Buyer data goes on the receipt only for a Transaction payment, taken from the
            // selected customer.
            if (bill.PayInfos.Any(x => x.Type == PaymentMethodEnum.Transaction))
            {
                bill.BuyerInfo = new BuyerInfo
                {
                    Name = SelectedCustomer?.Name,
                    Pib = SelectedCustomer?.TaxNumber,
                    Town = SelectedCustomer?.Town,
                    Address = SelectedCustomer?.Address,
                };
            }

            if (PrinterSettings.ConnectionType == ConnectionType.Network)
            {
                var printer = DependencyService.Get<IPrinterNetwork>();
                // Each printer gets the settings through Init before Print.
                printer.Init(PrinterSettings);
                if (!await printer.Print(PrinterSettings.IpAddress, PrinterSettings.Port, bill))
                {
                    // A false result from Print shows the printer's Greska text.
                    await DialogService.ShowAlertAsync("Nije moguće štampati, greška " + printer.Greska, "Greška kod štampe", "Ok");
                }
            }
            else if (PrinterSettings.ConnectionType == ConnectionType.SerialPort)
            {
                var printer = DependencyService.Get<IPrinterSerialPort>();
                printer.Init(PrinterSettings);
                if (!await printer.Print(PrinterSettings.DefaultDevice, bill))
                {
                    await DialogService.ShowAlertAsync("Nije moguće štampati, greška " + printer.Greska, "Greška kod štampe", "Ok");
                }
            }
            else
            {
                // Bluetooth is used for any other connection type; if the adapter stays off after
                // Enable, nothing is printed and no message is shown.
                IMPosBluetooth printer = App.BluetoothAdapter;
                if (!printer.IsBluetoothTurnOn)
                    printer.Enable();
                if (printer.IsBluetoothTurnOn)
                {
                    printer.Init(PrinterSettings);
                    if (!await printer.Print(PrinterSettings?.DefaultDevice, bill))
                    {
                        // A false Bluetooth print shows the general print error.
                        await DialogService.ShowAlertAsync(AppResources.PrintError, AppResources.Warning, "OK");
                    }
                }
            }
        }
    }
}
