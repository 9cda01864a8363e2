/*
 * Drives a sales report screen. It loads the orders in a chosen date range and turns them into one
 * revenue entry per calendar day, an order count and a rounded total. It also values stock from
 * stock balances and product prices. The period starts as today through tomorrow in
 * InitializeAsync and is replaced whenever a SelectReportPeriod message arrives; each such run is
 * chained behind the one before it through the shared _report task. Separate public methods rank
 * products by quantity sold or by discounted revenue and size the list view to the ranked rows,
 * while commands open date popups, the summary report and reminders.
 */
using AutoMapper;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using DataModel;

namespace MiniPOS.ViewModels
{
    public class ReportsViewModel : Base.ViewModelBase
    {
        #region IService
        private readonly Services.IOrderService _orderService;
        private readonly Services.IOrderDetailService _orderDetailService;
        private readonly Services.IProductService _productService;
        #endregion

        #region ICommand
        /// <summary>
        /// Each read of a command property builds a new Command; this one opens the single-date
        /// popup without navigation data.
        /// </summary>
        public ICommand SelectDatePopupCommand => new Command(async () => await SelectDatePopupAsync());
        async Task SelectDatePopupAsync()
        {
            await NavigationService.NavigateToPopupAsync<PopupSelectDateViewModel>();
        }
        public ICommand SelectPeriodPopupCommand => new Command(async () => await SelectPeriodPopupAsync());
        async Task SelectPeriodPopupAsync()
        {
            // The current period is passed as navigation data to the range popup.
            await NavigationService.NavigateToPopupAsync<PopupSelectDateRangeViewModel>(ReportPeriod);
        }
        public ICommand GotoSummaryReportCommand => new Command(async () => await GotoSummaryReport());
        private async Task GotoSummaryReport()
        {  
            // _orders holds whatever the last GenerateReport fetched, so it is null until a run
            // has loaded orders, or if the service returned null.
            var request = new ReportSummaryRequest 
            { 
                ReportPeriod = ReportPeriod, 
                Orders = _orders 
            };
            await NavigationService.NavigateToAsync<Reports.ReportSummaryViewModel>(request);
        }
        #endregion

        #region Properties     
        public List<ReportItem> ReportItems
        {
            get => _reportItems;
            set
            {
                _reportItems = value;
                RaisePropertyChanged(() => ReportItems);
            }
        }
        public List<ProductReportItem> Top10Products
        {
            get => _top10Products;
            set
            {
                _top10Products = value;
                RaisePropertyChanged(() => Top10Products);
            }
        }
        private float _totalSaleOrderMoney;
        public float TotalSaleOrderMoney
        {
            get => _totalSaleOrderMoney;
            set
            {
                _totalSaleOrderMoney = value;
                RaisePropertyChanged(() => TotalSaleOrderMoney);
            }
        }
        private SelectReportPeriod _reportPeriod;
        public SelectReportPeriod ReportPeriod
        {
            get => _reportPeriod;
            set
            {
                _reportPeriod = value;
                RaisePropertyChanged(() => ReportPeriod);
            }
        }
        private List<Order> _orders;
        /// <summary>
        /// _report starts completed so the first message handler has a task to await; afterwards it
        /// always holds the most recently started report run.
        /// </summary>
        private Task _report = Task.CompletedTask;
        private List<ReportItem> _reportItems;
        private int _totalOrders;
        private List<Product> _products;
        private List<ProductReportItem> _top10Products;
        private int _totalItems;
        private float _totalPrice;
        private string _reportTypeHeader;
        public int TotalItems
        {
            get => _totalItems;
            set
            {
                _totalItems = value;
                RaisePropertyChanged(() => TotalItems);
            }
        }
        public float TotalPrice
        {
            get => _totalPrice;
            set
            {
                _totalPrice = value;
                RaisePropertyChanged(() => TotalPrice);
                // TotalPriceStr is computed from TotalPrice, so it is raised here too, or bound
                // views would keep showing the old formatted text.
                RaisePropertyChanged(() => TotalPriceStr);
            }
        }
        public string TotalPriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(TotalPrice);
        public int TotalOrders
        {
            get => _totalOrders;
            set
            {
                _totalOrders = value;
                RaisePropertyChanged(() => TotalOrders);
            }
        }
        public string ReportTypeHeader
        {
            get => _reportTypeHeader;
            set
            {
                _reportTypeHeader = value;
                RaisePropertyChanged(() => ReportTypeHeader);
            }
        }
        #endregion
        #region Constructor
        public ReportsViewModel(Services.IOrderService orderService,
                        Services.IOrderDetailService orderDetailService,
                        Services.IProductService productService)
        {
            _orderService = orderService;
            _orderDetailService = orderDetailService;
            _productService = productService;
            // Unsubscribing first clears any earlier registration of this instance for the message
            // before the handler is added.
            MessagingCenter.Unsubscribe<SelectReportPeriod>(this, "SelectReportPeriod");
            MessagingCenter.Subscribe<SelectReportPeriod>(this, "SelectReportPeriod", (args) =>
            {
                // _report is read and replaced inside the main-thread callback, so messages are
                // handled one at a time and each run captures the run started just before it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Report generation runs on the thread pool after the run before it, and IsBusy
                    // covers the whole run.
                    var previous = _report;
                    _report = Task.Run(async () =>
                    {
                        // If the previous run faulted, awaiting it rethrows and this run stops
                        // here, before IsBusy or the period is touched.
                        await previous;
                        IsBusy = true;
                        ReportPeriod = args;
                        ReportTypeHeader = GenerateReportTypeHeader.GetReportHeader(args.PeriodType, args.FromDate, args.ToDate);
                        await GenerateReport(args.FromDate, args.ToDate);
                        IsBusy = false;
                    });
                });
            });
        }
        #endregion

        public ICommand ToolbarNotificationCommand => new Command(async () => await ToolbarNotificationAsync());
        async Task ToolbarNotificationAsync()
        {
            await NavigationService.NavigateToAsync<RemindViewModel>();
        }
        private async Task GenerateReport(DateTime fromDate, DateTime toDate)
        {
            // An inverted range produces nothing, and the report properties keep their previous
            // values.
            if (toDate < fromDate) 
                return;
            _orders = await _orderService.GetOrderByPeriodAsync(fromDate, toDate);
            // A null result also leaves the earlier report values in place, although _orders is
            // now null.
            if (_orders == null)
                return;
            List<ReportItem> reportItemList = new List<ReportItem>();
            // Both ends are inclusive and compared with their time parts: for the default period,
            // today 00:00 to tomorrow 00:00, the loop makes two entries, today and tomorrow, then
            // stops.
            while (fromDate <= toDate)
            {
                var reportItem = new ReportItem
                {
                    Day = fromDate.ToString(SystemConstant.DATE_FORMAT_DDMM),
                    Revenue = _orders.GroupBy(x => x.OrderDateValue.Date)
                                      .OrderBy(x => x.Key)
                                      .Where(x => x.Key == fromDate.Date)
                                      .Select(x => x.Sum(y => y.TotalPrice - y.Discount))
                                      .Sum()
                };
                reportItemList.Add(reportItem);
                fromDate = fromDate.AddDays(1);
            }
            // The overall total covers every fetched order, not only those on a listed day, and is
            // rounded to two decimals before the cast to float.
            TotalSaleOrderMoney = (float)Math.Round(_orders.Sum(x => x.TotalPrice - x.Discount), 2);
            TotalOrders = _orders.Count;
            ReportItems = reportItemList;
        }

        public async Task LoadTop10ProductByQuantityAsync()
        {
            List<OrderDetail> orderDetails = await _orderDetailService.GetTop10ProductAsync(x => true);
            if (orderDetails == null) return;
            // Groups every order detail by product, sums the quantities and keeps the 20 largest,
            // highest first.
            List<(string ProductId, float TotalQuantity)> top10Products = orderDetails.GroupBy(x => x.ProductId)
                                                               .Select(x => (ProductId: x.Key, TotalQuantity: x.Sum(y => y.Quantity)))
                                                               .OrderByDescending(x => x.TotalQuantity)
                                                               .Take(20)
                                                               .ToList();
            List<string> productIds = top10Products.Select(y => y.ProductId).ToList();
            // Only products whose Id appears in the ranking are loaded.
            _products = await _productService.GetProductWithChildrenAsync(x => productIds.Contains(x.Id));
            if (_products == null)
            {
                _isLoading = false;
                return;
            }
            // Join keeps the ranking's order and drops ids with no loaded product, so the list can
            // be shorter than the ranking.
            Top10Products = top10Products.Join(_products, ord => ord.ProductId, prd => prd.Id,
                                               (ord, prd) => new ProductReportItem 
                                               { 
                                                   Name = prd.Name, Unit =new Unit { Name = prd.Unit.Name }, 
                                                   Image = prd.Image,
                                                   Total = ord.TotalQuantity 
                                               })
                                               .ToList();
            // Called only after Top10Products has been assigned, since the height is read from it.
            CalculateListViewHeight();
        }
        private bool _isLoading;

        public async Task LoadTop10ProductByRevenueAsync()
        {
            // _isLoading stops a second call from starting while one is running; each return path
            // below clears it.
            if (_isLoading) return;
            _isLoading = true;
            List<OrderDetail> orderDetails = await _orderDetailService.GetTop10ProductAsync(x => true);
            if (orderDetails == null)
            {
                _isLoading = false;
                return;
            }
            List<(string ProductId, float TotalRevenue)> top10Products = orderDetails.GroupBy(x => x.ProductId)
                                                               .Select(x => (ProductId: x.Key, TotalRevenue: x.Sum(y => (y.Quantity * y.Price) * (1 - y.Discount / 100))))
                                                               .OrderByDescending(x => x.TotalRevenue)
                                                               .Take(20)
                                                               .ToList();
            List<string> productIds = top10Products.Select(y => y.ProductId).ToList();
            _products = await _productService.GetProductWithChildrenAsync(x => productIds.Contains(x.Id));
            if (_products == null)
            {
                _isLoading = false;
                return;
            }
            // As in the quantity ranking, the join keeps the revenue order and drops products that
            // were not loaded.
            Top10Products = top10Products.Join(_products, ord => ord.ProductId, prd => prd.Id,
                                               (ord, prd) => new ProductReportItem 
                                               {   
                                                   Name = prd.Name, Unit = new Unit { Name = prd.Unit.Name },
                                                   Image = prd.Image,
                                                   Total = ord.TotalRevenue })
                                               .ToList();
            CalculateListViewHeight();
            _isLoading = false;
        }
        #region StockBalance
        private async Task CalculateStockBalance()
        {
            // Both full lists are fetched, and a balance counts only when a product with its
            // ProductId exists.
            List<StockBalance> stockBalances = await _productService.GetAllStockBalanceAsync(x => true);
            List<Product> products = await _productService.GetProductWithChildrenAsync(x => true);
            if (stockBalances!=null && products !=null)
            {
                // Each matched balance is valued at Quantity * Price; several balances for one
                // product count as separate items.
                var stbModel = stockBalances.Join(products, stb => stb.ProductId, prd => prd.Id,
                                               (stb, prd) => new
                                               {
                                                   Total = (stb.Quantity * prd.Price) 
                                               }).ToList();
                if (stbModel != null)
                {
                    TotalItems = stbModel.Count;
                    // Setting TotalPrice also refreshes the formatted TotalPriceStr.
                    TotalPrice = stbModel.Sum(x => x.Total);
                }
            }
        }
        #endregion
        #region ListViewHeight
        private int _listViewHeight;
        public int ListViewHeight
        {
            get => _listViewHeight;
            set
            {
                _listViewHeight = value;
                RaisePropertyChanged(() => ListViewHeight);
            }
        }
        private void CalculateListViewHeight()
        {
            if (Top10Products.Any())
            {
                int itemHeight = 0;
                // Row height depends on the device: 60 on phones, 100 on tablets, and 0 on any
                // other idiom, which makes the list height 0; for example, 12 ranked products on a
                // phone give 720.
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        itemHeight = 60;
                        break;
                    case TargetIdiom.Tablet:
                        itemHeight = 100;
                        break;
                }
                // The height is assigned through the main thread; an empty list leaves the
                // previous height unchanged.
                Device.BeginInvokeOnMainThread(() => 
                { 
                    ListViewHeight = Top10Products.Count * itemHeight;
                });
            }
        }
        #endregion
        public override Task InitializeAsync(object navigationData)
        {
            // IsBusy is raised before returning so the screen shows busy at once, and the method
            // returns without waiting for the report.
            IsBusy = true;
            // Storing the run in _report lets a period message that arrives meanwhile wait for
            // this first run.
            _report = Task.Run(async () =>
            {
                // The default period is Today, from today's midnight to tomorrow's midnight.
                ReportPeriod = new SelectReportPeriod
                {
                    PeriodType = PeriodType.Today,
                    FromDate = DateTime.Today,
                    ToDate = DateTime.Today.AddDays(1)
                };
                ReportTypeHeader = GenerateReportTypeHeader.GetReportHeader(ReportPeriod.PeriodType, ReportPeriod.FromDate, ReportPeriod.ToDate);
                await GenerateReport(ReportPeriod.FromDate, ReportPeriod.ToDate);
                // Stock value is computed only here, after the sales report; later period changes
                // leave TotalItems and TotalPrice as they were.
                await CalculateStockBalance();
                IsBusy = false;
            });

            // The returned task is already complete; the real work continues in _report.
            return Task.FromResult(true);
        }
    }
}
