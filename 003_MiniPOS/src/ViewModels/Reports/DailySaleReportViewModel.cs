/*
 * Builds daily, X, periodic and previous-month sales reports for a report screen and sends them to
 * a receipt printer. Orders for a date range come from the order service and are folded by
 * GetZReportFromOrders into a totals object. GenerateZReport then copies that object into the
 * bound ZReportData and into ZReportPrintModel, which PrintZReportAsync sends over network, serial
 * port or Bluetooth. SelectDate and EndDate are shared state: each generator sets them before
 * loading orders, and the print model takes its date range from them. Settings are read only in
 * InitializeAsync, so a generator that runs before it uses default StoreSettings and
 * PrinterSettings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DataModel;
using DataModel.Enums;
using DataModel.DTO;
using Fiskalizacija.Models;
using MiniPOS.Entity;
using MiniPOS.Infrastructure;
using MiniPOS.Interfaces;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Reports
{
    public class DailySaleReportViewModel : ViewModelBase
    {
        private readonly IMiniPosService _miniPosService;
        private readonly IOrderService _orderService;
        private readonly IDepositService _depositService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Start of the report range; GenerateZReport also compares its day and month with today.
        /// </summary>
        private DateTime _selectDate;
        /// <summary>
        /// End of the report range, copied into the print model as ReportDate.
        /// </summary>
        private DateTime _endDate;
        private bool _hasProducts;
        private double _productSaleListViewHeight;
        private double _taxListViewHeight;
        private SelectReportPeriod _reportPeriod;
        /// <summary>
        /// Set to true only after a custom period from the popup has been generated without error.
        /// </summary>
        private bool _isPeriodical;

        /// <summary>
        /// Replaced by LoadSettings when a stored setting exists; until then a default instance is
        /// used, so TcrCode, DepositDefault and the shop fields come from that default.
        /// </summary>
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();

        /// <summary>
        /// Created once and filled in place by GenerateZReport, so bindings keep pointing at the
        /// same object.
        /// </summary>
        private ZReportModel _zReportData = new ZReportModel();

        public DailySaleReportViewModel(IMiniPosService miniPosService, IOrderService orderService, IDepositService depositService, ISettingsService settingsService)
        {
            _miniPosService = miniPosService;
            _orderService = orderService;
            _depositService = depositService;
            _settingsService = settingsService;

            // Dropping any earlier subscription of this instance before subscribing keeps the
            // handler registered once for this view model.
            MessagingCenter.Unsubscribe<SelectReportPeriod>(this, "SelectReportPeriod");
            MessagingCenter.Subscribe<SelectReportPeriod>(this, "SelectReportPeriod", (args) =>
            {
                // Runs on the UI thread, so IsBusy and the report properties are set there; a
                // failure is shown and the busy flag is cleared either way.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = true;
                    try
                    {
                        // The range is widened to whole days: FromDate drops its time part, and
                        // ToDate keeps its day but gets 23:59:59, so a ToDate at 14:30 becomes
                        // 23:59:59 on that day.
                        args.FromDate = args.FromDate.Date;
                        args.ToDate = new DateTime(args.ToDate.Year, args.ToDate.Month, args.ToDate.Day, 23, 59, 59);
                        ReportPeriod = args;
                        await GenerateZReportPeriod(args.FromDate, args.ToDate);
                        // Set only after GenerateZReportPeriod returns, so a failed load leaves
                        // the flag unchanged and shows the error instead.
                        IsPeriodical = true;
                    }
                    catch (Exception e)
                    {
                        await DialogService.ShowAlertAsync(e.Message, AppResources.Warning, AppResources.DialogOk);
                    }
                    IsBusy = false;
                });
            });

        }

        public DateTime SelectDate
        {
            get => _selectDate;
            set
            {
                _selectDate = value;
                RaisePropertyChanged(() => SelectDate);
            }
        }
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

        public bool HasProducts
        {
            get => _hasProducts;
            set
            {
                _hasProducts = value;
                RaisePropertyChanged(() => HasProducts);
            }
        }

        /// <summary>
        /// Reads the store and printer settings stored as JSON; a missing row keeps the current
        /// object, so defaults stay in place.
        /// </summary>
        private async Task LoadSettings()
        {
            var storeSetting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);

            if (storeSetting != null)
            {
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(storeSetting.Data);
            }

            var printerSetting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.PrinterSetting);

            if (printerSetting != null)
            {
                PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(printerSetting.Data);
            }
        }

        public ZReportModel ZReportData
        {
            get => _zReportData;
            set
            {
                _zReportData = value;
                RaisePropertyChanged(() => ZReportData);
            }
        }

        /// <summary>
        /// Null until the first report is generated; PrintZReportAsync does nothing while it is
        /// null.
        /// </summary>
        private DataModel.ZReport ZReportPrintModel { get; set; }
        public override async Task InitializeAsync(object navigationData)
        {
            // Only a DateTime navigation argument starts loading; any other argument leaves the
            // screen empty.
            if (navigationData is DateTime date)
            {
                IsBusy = true;

                SelectDate = date;


                // ToDate is the last second of the day only when date has no time part, because
                // AddDays works on date itself, not date.Date.
                ReportPeriod = new SelectReportPeriod { PeriodType = PeriodType.Today, FromDate = date.Date, ToDate = date.AddDays(1).AddSeconds(-1) };
                // Settings must load before GenerateZReportData, which reads TcrCode and
                // DepositDefault and copies the shop fields into the print model.
                await LoadSettings();
                await GenerateZReportData();

                // Because GetZReportFromOrders is called without includeProducts, SaleProducts is
                // an empty list after generation and this is false.
                HasProducts = ZReportData.SaleProducts != null && ZReportData.SaleProducts.Any();
                IsBusy = false;

                // GenerateZReport always sets ReportType to Daily, so this check rests on the
                // offline count: any order that is not cancelled and has a null Jikr triggers the
                // prompt.
                if (ZReportPrintModel.ReportType != TaxReportEnum.Yearly && ZReportPrintModel.OffLineCount > 0)
                {
                    if (await DialogService.ShowConfirmedAsync(
                        "Postoje OFFLINE računi koji nisu poslati u poresku, da li želite da otvorite pregled i slanje offline računa",
                        "Problem", "Otvori",
                        "Nastavi"))
                    {
                        await NavigationService.NavigateToAsync<SaleReceiptSummaryViewModel>();
                    }
                }
            }
        }

        public double ProductSaleListViewHeight
        {
            get => _productSaleListViewHeight;
            set
            {
                _productSaleListViewHeight = value;
                RaisePropertyChanged(() => ProductSaleListViewHeight);
            }
        }

        public double TaxListViewHeight
        {
            get => _taxListViewHeight;
            set
            {
                _taxListViewHeight = value;
                RaisePropertyChanged(() => TaxListViewHeight);
            }
        }

        public SelectReportPeriod ReportPeriod
        {
            get => _reportPeriod;
            set
            {
                _reportPeriod = value;
                RaisePropertyChanged(() => ReportPeriod);
            }
        }

        public bool IsPeriodical
        {
            get => _isPeriodical;
            set
            {
                _isPeriodical = value;
                RaisePropertyChanged(() => IsPeriodical);
            }
        }

        /// <summary>
        /// Copies a totals object into the screen model and builds a fresh print model from it and
        /// from the current settings and dates. The caller must supply non-null DiscountReport,
        /// Payments and TaxReport; GetZReportFromOrders always sets all three.
        /// </summary>
        private void GenerateZReport(DataModel.DTO.ZReport zreport)
        {
            _zReportData.TotalSales = zreport.TotalSales;
            _zReportData.Tax = zreport.Tax;
            _zReportData.TotalNetSales = zreport.TotalNetSales;
            _zReportData.SaleProducts = zreport.SaleProducts?.Select(x => new MiniPOS.Models.SaleProductReport
            {
                ProductName = x.ProductName,
                Quantity = x.Quantity,
                TotalPrice = x.TotalPrice
            })
                .ToList();

            // SaleProducts is null when includeProducts was false, so an empty list is bound and
            // HasProducts is cleared.
            if (_zReportData.SaleProducts == null)
            {
                _zReportData.SaleProducts = new System.Collections.Generic.List<MiniPOS.Models.SaleProductReport>();
                HasProducts = false;
            }
            _zReportData.DiscountReport = new MiniPOS.Models.DiscountReport
            {
                Total = zreport.DiscountReport.Total,
                Quantity = zreport.DiscountReport.Quantity
            };

            _zReportData.PaymentReports = zreport.Payments.Select(x => new MiniPOS.Models.PaymentReport
            {
                Amount = x.Amount,
                PaymentName = x.Payment
            })
                .ToList();

            // TaxTotal is recomputed as base plus amount; for a base of 10.00 and an amount of
            // 2.10 it shows 12.10.
            _zReportData.TaxReports = zreport.TaxReport?.Select(x => new MiniPOS.Models.TaxReport
            {
                TaxAmount = x.TaxAmount,
                TaxBase = x.TaxBase,
                TaxRate = x.TaxRate,
                TaxName = x.TaxName,
                TaxTotal = x.TaxBase + x.TaxAmount

            })
                .ToList();

            // When the selected day matches today's day and month, the end date becomes the
            // current time instead of the range end the caller set; the year is not compared.
            var dateNow = DateTime.Now;
            if (_selectDate.Day == dateNow.Day && _selectDate.Month == dateNow.Month)
                EndDate = dateNow;

            // ReportType starts as Daily and Title as the daily text; PrintZReportAsync overwrites
            // both before each print.
            ZReportPrintModel = new DataModel.ZReport
            {
                BusinessUnitCode = StoreSettings.BusinessUnitCode,
                Tax = zreport.Tax,
                PrinterSettings = PrinterSettings,
                FromDate = SelectDate,
                ReportDate = EndDate,
                TaxReport = zreport.TaxReport.Select(x => new DataModel.DTO.TaxReport()
                {
                    TaxAmount = x.TaxAmount,
                    TaxBase = x.TaxBase,
                    TaxName = x.TaxName,
                    TaxRate = x.TaxRate,
                    Total = x.Total
                })
                    .ToList(),
                Payments = zreport.Payments.Select(x => new DataModel.DTO.PaymentReport()
                {
                    Amount = x.Amount,
                    Payment = x.Payment,
                    PaymentInt = 0,
                    Cash = true,
                })
                    .ToList(),
                ReportType = TaxReportEnum.Daily,
                ShopInfo = new ShopInfo
                {
                    BusinessUnitCode = StoreSettings.BusinessUnitCode,
                    CompanyAddress = StoreSettings.CompanyAddress,
                    CompanyName = StoreSettings.CompanyName,
                    PhoneNumber = StoreSettings.Mobile,
                    ShopAddress = StoreSettings.StoreAddress,
                    ShopName = StoreSettings.StoreName,
                    TaxNumber = StoreSettings.TaxNumber,
                    TcrCode = StoreSettings.TcrCode
                },
                TcrCode = StoreSettings.TcrCode,
                Deposit = zreport.Deposit,
                Withdraw = zreport.Withdraw,
                OperaterCode = StoreSettings.OperaterCode,
                OperaterName = GlobalSettings.User?.Name,
                Title = "Dnevni izvjestaj",
                TotalSales = zreport.TotalSales,
                TotalNetSales = zreport.TotalNetSales,
                CorectiveCount = zreport.CorectiveCount,
                CorectiveTax = zreport.CorectiveTax,
                CorectiveTotal = zreport.CorectiveTotal,
                OffLineCount = zreport.OffLineCount,
                OffLineTax = zreport.OffLineTax,
                OffLineTotal = zreport.OffLineTotal,
                OrderCount = zreport.OrderCount,
                OrderTax = zreport.OrderTax,
                OrderTotal = zreport.OrderTotal,
                Closure = zreport.Closure

            };


            // Heights are a fixed row height times the row count: 30 per row by default, 40 on
            // tablet and desktop, so 3 payment rows give 90 on a phone and 120 on a tablet.
            switch (Device.Idiom)
            {
                default:
                    // The product list height is taken from the payment row count, not from
                    // SaleProducts.
                    ProductSaleListViewHeight = _zReportData.PaymentReports.Count * 30;
                    TaxListViewHeight = _zReportData.TaxReports.Count * 30;
                    break;
                case TargetIdiom.Tablet:
                    ProductSaleListViewHeight = _zReportData.PaymentReports.Count * 40;
                    TaxListViewHeight = _zReportData.TaxReports.Count * 40;
                    break;
                case TargetIdiom.Desktop:
                    ProductSaleListViewHeight = _zReportData.PaymentReports.Count * 40;
                    TaxListViewHeight = _zReportData.TaxReports.Count * 40;
                    break;

            }


        }

        /// <summary>
        /// Each property read creates a new Command instance.
        /// </summary>
        public ICommand PrintZReportCommand => new Command(async () => { await ZPripremiAsync(); });
        public ICommand PrintXReportCommand => new Command(async () => { await XPripremiAsync(); });
        public ICommand PrintPeriodReportCommand => new Command(async () => { await PeriodicniIzvestajPriprema(); });
        /// <summary>
        /// Prints whatever ZReportPrintModel holds now, as a periodic report, without regenerating
        /// data.
        /// </summary>
        public ICommand PrintReportCommand => new Command(async () => await PrintZReportAsync(TaxReportEnum.Yearly));
        public async Task BackupDbAsync()
        {
            IsBusy = true;
            // The file name ends with the last four digits of the current tick count after the
            // yyyyMMdd date, so two backups on one day almost always get different names.
            var tm = $"{DateTime.Now.Ticks}";
            var ticks = tm.Substring(tm.Length - 4);
            bool save = await DependencyService.Get<IBackupRestore>().BackupDb("dldpos_" + DateTime.Now.ToString("yyyyMMdd") + ticks + ".db", DbContext.DB_NAME);

            // The busy flag is cleared before the failure alert so the alert is not shown under
            // the busy indicator.
            IsBusy = false;
            if (!save)
            {
                await DialogService.ShowAlertAsync(AppResources.BackupError, AppResources.Warning, "OK");
            }
        }

        /// <summary>
        /// Reloads the selected day, prints it as a daily report, then backs up the database
        /// whatever the print result was.
        /// </summary>
        private async Task ZPripremiAsync()
        {
            await GenerateZReportData();
           await PrintZReportAsync(TaxReportEnum.Daily);
            try
            {
                // Any exception from the backup is discarded, so a failed backup does not undo or
                // interrupt a finished print.
                await BackupDbAsync();
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Reloads the selected day and prints it under the Weekly type, which carries the X-report
        /// title; no backup follows.
        /// </summary>
        private async Task XPripremiAsync()
        {
            await GenerateZReportData();
            await PrintZReportAsync(TaxReportEnum.Weekly);

        }

        /// <summary>
        /// The confirm button opens the date-range popup and prints nothing; the cancel button
        /// loads and prints the previous calendar month at once.
        /// </summary>
        private async Task PeriodicniIzvestajPriprema()
        {
            if (await DialogService.ShowConfirmedAsync("Periodicni izvještaj za prethodni mjesec ili za izabrani period " +
                                                       "(posle izbora perioda kliknite na Štampa Periodičnog izvještaja)", "Izaberi izvještaj", "Za Period",
                                                       "Prethodni"))
            {
                // The popup opens with a default range from the first day of this month to now;
                // the chosen range comes back through the SelectReportPeriod message handled in
                // the constructor.
                SelectDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                EndDate = DateTime.Now;
                ReportPeriod = new SelectReportPeriod { FromDate = SelectDate, ToDate = EndDate, PeriodType = PeriodType.Option };
                await NavigationService.NavigateToPopupAsync<PopupSelectDateRangeViewModel>(ReportPeriod);


            }
            else
            {
                await GenerateZReportDataPrevMonth();
                await PrintZReportAsync(TaxReportEnum.Yearly);
            }


        }

        /// <summary>
        /// Sets the report type and title on the existing print model and sends it through the
        /// transport named in PrinterSettings, trying network, then serial port, then Bluetooth.
        /// Print failures end in an alert, not an exception, except for exceptions from the network
        /// or serial calls.
        /// </summary>
        public async Task PrintZReportAsync(TaxReportEnum reportType)
        {
            if (ZReportPrintModel == null)
                return;

            ZReportPrintModel.ReportType = reportType;

            // A report type not listed here keeps the title already on the model.
            switch (reportType)
            {
                case TaxReportEnum.Daily:
                    ZReportPrintModel.Title = "DNEVNI IZVJESTAJ";
                    break;
                case TaxReportEnum.Weekly:
                    ZReportPrintModel.Title = "X Presjek Stanja";
                    break;
                case TaxReportEnum.Yearly:
                    ZReportPrintModel.Title = "Periodicni izvjestaj";
                    break;
            }
            IsBusy = true;


            if (PrinterSettings.ConnectionType == ConnectionType.Network)
            {
                var printer = DependencyService.Get<IPrinterNetwork>();

                // With no platform printer service registered, the method returns quietly with the
                // busy flag cleared.
                if (printer == null)
                {
                    IsBusy = false;
                    return;
                }

                var result = await printer.PrintZReport(PrinterSettings?.IpAddress, PrinterSettings.Port, ZReportPrintModel);
                if (!result)
                    await DialogService.ShowAlertAsync(AppResources.PrintError + " " + printer.Greska, AppResources.Warning,
                        AppResources.DialogOk);

                IsBusy = false;
                return;
            }
            if (PrinterSettings.ConnectionType == ConnectionType.SerialPort)
            {
                var printer = DependencyService.Get<IPrinterSerialPort>();

                if (printer == null)
                {
                    IsBusy = false;
                    return;
                }

                var result = await printer.PrintZReport(PrinterSettings?.DefaultDevice, ZReportPrintModel);
                if (!result)
                    await DialogService.ShowAlertAsync(AppResources.PrintError + " " + printer.Greska, AppResources.Warning,
                        AppResources.DialogOk);

                IsBusy = false;
                return;
            }



            // Bluetooth is the fallback for any connection type other than network and serial
            // port.
            var bluetooth = App.BluetoothAdapter;

            if (!bluetooth.IsBluetoothTurnOn)
            {
                bluetooth.Enable();
            }

            // Enable may not take effect at once; if the adapter is still off, nothing is printed
            // and no message is shown.
            if (bluetooth.IsBluetoothTurnOn)
            {
                try
                {
                    // Init receives the current printer settings before each print.
                    bluetooth.Init(PrinterSettings);
                    var print = await bluetooth.PrintZReport(PrinterSettings?.DefaultDevice, ZReportPrintModel);

                    if (!print)
                    {
                        await DialogService.ShowAlertAsync(AppResources.PrintError, AppResources.Warning,
                            AppResources.DialogOk);
                    }
                }
                catch (Exception e)
                {
                    await DialogService.ShowAlertAsync("Greška kod štampe računa " + e.Message, AppResources.Warning, "OK");


                }
            }

            IsBusy = false;
        }
        /// <summary>
        /// Loads one whole day, from midnight to 23:59:59 of SelectDate, together with that day's
        /// deposits and withdrawals for the store's TcrCode.
        /// </summary>
        private async Task GenerateZReportData()
        {
            EndDate = SelectDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

            var orders = await _orderService.GetOrderByPeriodAsync(SelectDate.Date, EndDate);
            var deposites = await _depositService.GetDepositeForDay(StoreSettings.TcrCode, SelectDate);
            var withdraw = await _depositService.GetWithdrawForDay(StoreSettings.TcrCode, SelectDate);
            var zreport = GetZReportFromOrders(orders);
            // A zero deposit total falls back to the store's default deposit, so a day with no
            // recorded deposit still shows the configured starting amount.
            zreport.Deposit = deposites == decimal.Zero ? StoreSettings.DepositDefault : deposites;
            zreport.Withdraw = withdraw;
            GenerateZReport(zreport);

        }

        /// <summary>
        /// Loads the given range as passed in; deposits and withdrawals are not loaded here, so
        /// those print fields keep whatever the new totals object holds by default.
        /// </summary>
        private async Task GenerateZReportPeriod(DateTime fromDate, DateTime toDate)
        {
            SelectDate = fromDate;
            EndDate = toDate;

            var orders = await _orderService.GetOrderByPeriodAsync(SelectDate, EndDate);
            GenerateZReport(GetZReportFromOrders(orders));
        }

        /// <summary>
        /// Sets the range to the whole previous calendar month and loads it. From any day of month
        /// M, SelectDate is midnight on the 1st of M−1 and EndDate is 23:59:59 on the day before
        /// the 1st of M; January rolls back to December of the previous year.
        /// </summary>
        private async Task GenerateZReportDataPrevMonth()
        {
            var date = DateTime.Today;
            SelectDate = new DateTime(date.Year, date.Month, 1).AddMonths(-1);
            EndDate = new DateTime(date.Year, date.Month, 1, 23, 59, 59).AddDays(-1);

            var orders = await _orderService.GetOrderByPeriodAsync(SelectDate, EndDate);
            GenerateZReport(GetZReportFromOrders(orders));
        }

        /// <summary>
        /// Folds a list of orders into report totals: sales and tax, per-tax groups, discounts,
        /// per-method payments, corrections and offline counts. Products are grouped only when
        /// includeProducts is true, and none of the callers here pass it.
        /// </summary>
        private DataModel.DTO.ZReport GetZReportFromOrders(System.Collections.Generic.List<Order> orders, bool includeProducts = false)
        {
            var zreport = new DataModel.DTO.ZReport();
            zreport.TotalSales = (decimal)orders.Sum(x => x.TotalPrice);
            zreport.Tax = (decimal)orders.Sum(x => x.TaxAmount);
            // Net is gross minus tax: orders of 121 and 60.5 with tax 21 and 10.5 give 181.5
            // sales, 31.5 tax and 150 net.
            zreport.TotalNetSales = zreport.TotalSales - zreport.Tax;

            // Detail lines of all orders are grouped by TaxId; each group's Total is quantity
            // times price less the line's discount percentage, so 2 × 10 at 10 percent gives 20 −
            // 2 = 18.
            zreport.TaxReport = orders
                .SelectMany(x => x.OrderDetails)
                .GroupBy(x => x.TaxId)
                .Select(x => new DataModel.DTO.TaxReport
                {
                    TaxName = x.First()?.TaxId,
                    TaxRate = (decimal)x.First()?.TaxRate,
                    Total = (decimal)x.Sum(y => y.Quantity * y.Price - y.Quantity * y.Price * (y.Discount / 100))
                })

                .ToList();

            foreach (var tax in zreport.TaxReport)
            {
                // The base is rounded to two places first and the amount is the rest, so when
                // Total has two decimals the base and amount add up to it exactly.
                tax.TaxBase = decimal.Round(tax.Total.CenaBezPDV(tax.TaxRate), 2);
                tax.TaxAmount = decimal.Round(tax.Total - tax.TaxBase, 2);
            }

            // Quantity counts orders with a positive order-level discount; Total sums quantity ×
            // price × the line's own discount / 100 over the detail lines of those orders only.
            zreport.DiscountReport = new DataModel.DTO.DiscountReport
            {
                Quantity = orders.Where(x => x.Discount > 0).Count(),
                Total = (decimal)orders.Where(x => x.Discount > 0).SelectMany(x => x.OrderDetails).Sum(x => x.Quantity * x.Price * x.Discount / 100)
            };

            // Payments are grouped by PaymentType; PaymentInt holds that type so the loop below
            // can match it against 0 to 10.
            var payments = orders.SelectMany(x => x.OrderPayments)
                .GroupBy(x => x.PaymentType)
                .Select(x => new DataModel.DTO.PaymentReport
                {
                    Payment = x.First()?.PaymentType.ToString(),
                    PaymentInt = x.First()?.PaymentType,
                    Amount = (decimal)x.Sum(y => y.Amount)
                })
                .ToList();

            if (includeProducts)
                zreport.SaleProducts = orders.SelectMany(x => x.OrderDetails)
                    .GroupBy(x => x.ProductId)
                    .Select(x => new DataModel.DTO.SaleProductReport
                    {
                        ProductName = x.First()?.Product?.Name,
                        Quantity = (decimal)x.Sum(y => y.Quantity),
                        TotalPrice = (decimal)x.Sum(y => y.Price)
                    }).ToList();


            var paymentList = new System.Collections.Generic.List<DataModel.DTO.PaymentReport>();
            // Builds one entry for each payment method value 0 to 10, each with the total of its
            // grouped payments, then keeps only those with an amount above zero.
            for (int i = 0; i < 11; i++)
            {
                // Methods that none of the branches below handle keep the enum name as their label
                // and the default Cash value.
                var type = (PaymentFiskMethodType)i;
                var paymentItem = new DataModel.DTO.PaymentReport
                {
                    Amount = payments.FirstOrDefault(x => x.PaymentInt == i)?.Amount ?? decimal.Zero,
                    Payment = type.ToString(),
                    PaymentInt = i
                };

                if (type == PaymentFiskMethodType.BANKNOTE)
                {
                    paymentItem.Payment = "Gotovina";
                    var item = payments.FirstOrDefault(x => x.PaymentInt == (int)PaymentFiskMethodType.BANKNOTE);
                    paymentItem.Cash = true;
                    if (item != null)
                        paymentItem.Amount = item.Amount;
                }
                if (type == PaymentFiskMethodType.CARD)
                {
                    paymentItem.Cash = true;
                    paymentItem.Payment = "Kartica";
                    var item = payments.FirstOrDefault(x => x.PaymentInt == (int)PaymentFiskMethodType.CARD);
                    if (item != null)
                        paymentItem.Amount = item.Amount;
                }

                if (type == PaymentFiskMethodType.OTHERCASH)
                {
                    paymentItem.Cash = true;
                    paymentItem.Payment = "Ostala gotovina";
                }

                if (type == PaymentFiskMethodType.BUSINESSCARD)
                {
                    paymentItem.Cash = false;
                    paymentItem.Payment = "Biznis kartica";
                }

                if (type == PaymentFiskMethodType.ACCOUNT)
                {
                    paymentItem.Payment = "Faktura";
                    var item = payments.FirstOrDefault(x => x.PaymentInt == (int)PaymentFiskMethodType.ACCOUNT);
                    if (item != null)
                        paymentItem.Amount = item.Amount;
                }

                if (type == PaymentFiskMethodType.OTHER)
                {
                    // The label wraps the enum name, so this entry reads "Porudzba (OTHER)".
                    paymentItem.Payment = "Porudzba (" + paymentItem.Payment + ")";
                    var item = payments.FirstOrDefault(x => x.PaymentInt == (int)PaymentFiskMethodType.OTHER);
                    if (item != null)
                        paymentItem.Amount = item.Amount;
                }

                if (type == PaymentFiskMethodType.ORDER)
                {
                    paymentItem.Payment = "Kredit";

                    var item = payments.FirstOrDefault(x => x.PaymentInt == (int)PaymentFiskMethodType.ORDER);
                    if (item != null)
                        paymentItem.Amount = item.Amount;
                }

                if (type == PaymentFiskMethodType.ADVANCE)
                {
                    paymentItem.Cash = false;
                    paymentItem.Payment = "Avans";
                }

                if (type == PaymentFiskMethodType.SVOUCHER)
                {
                    paymentItem.Cash = false;
                    paymentItem.Payment = "Vaucer";
                }

                if (type == PaymentFiskMethodType.FACTORING)
                {
                    paymentItem.Cash = false;
                    paymentItem.Payment = "Faktoring";
                }

                if (type == PaymentFiskMethodType.COMPANY)
                {
                    paymentItem.Cash = false;
                    paymentItem.Payment = "Ostalo";
                }


                paymentList.Add(paymentItem);
            }


            // Payment types outside 0 to 10 never get an entry, so their amounts do not appear in
            // the report.
            zreport.Payments = paymentList
                .Where(x => x.Amount > decimal.Zero)
                .Select(x => new DataModel.DTO.PaymentReport
                {
                    Amount = x.Amount,
                    Cash = x.Cash,
                    Payment = x.Payment,
                    PaymentInt = x.PaymentInt
                })
                .ToList();

            // Corrective totals cover orders whose Stornirano equals true.
            zreport.CorectiveCount = orders.Where(x => x.Stornirano == true).Count();
            zreport.CorectiveTotal = (decimal)orders.Where(x => x.Stornirano == true).Sum(x => x.TotalPrice);
            zreport.CorectiveTax = (decimal)orders.Where(x => x.Stornirano == true).Sum(x => x.TaxAmount);

            // An order counts as offline when it is not cancelled and has no Jikr value; this
            // count drives the prompt in InitializeAsync.
            zreport.OffLineCount = orders.Where(x => x.Stornirano == false && x.Jikr == null).Count();
            zreport.OffLineTotal = (decimal)orders.Where(x => x.Stornirano == false && x.Jikr == null).Sum(x => x.TotalPrice);
            zreport.OffLineTax = (decimal)orders.Where(x => x.Stornirano == false && x.Jikr == null).Sum(x => x.TaxAmount);
            return zreport;
        }
    }
}
