/*
 * Loads the orders of a report period into _allOrders and shows either all of them or only those
 * with an empty Jikr, newest first; the chosen filter is remembered and applied again after each
 * reload. Revenue sums FinalPrice over every order of the period not flagged Stornirano, whatever
 * the filter. Sending the offline orders passes each one without Jikr by Id to the fiscalization
 * manager and counts the exceptions. It shows one alert if any occurred, then reloads so that
 * newly fiscalized orders leave the filtered list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Reports
{
    /// <summary>
    /// The bills of a period (today when opened without one): all of them, or only those not yet
    /// fiscalized, which can be sent to fiscalization again.
    /// </summary>
    public class SaleReceiptSummaryViewModel : ViewModelBase
    {
        private readonly IOrderService _orderService;
        private readonly IFiskalizacijaManager _fiskalizacijaManager;
        /// <summary>
        /// The whole result of the last load; Orders only ever holds a filtered, sorted copy of it.
        /// </summary>
        private List<Order> _allOrders = new List<Order>();
        private ObservableCollection<Order> _orders = new ObservableCollection<Order>();
        private SelectReportPeriod _reportPeriod;
        private string _headerName;
        private string _revenueStr;
        private int _numberOfOrder;
        private bool _isFiscalize = true;
        /// <summary>
        /// Starts on the full list; ShowOrders stores each choice so that LoadOrders shows the same
        /// view again.
        /// </summary>
        private bool _showAll = true;
        private bool _canFiscalizeOffLine;

        public SaleReceiptSummaryViewModel(IOrderService orderService, IFiskalizacijaManager fiskalizacijaManager)
        {
            _orderService = orderService;
            _fiskalizacijaManager = fiskalizacijaManager;
        }

        public ObservableCollection<Order> Orders
        {
            get { return _orders; }
            set { _orders = value; RaisePropertyChanged(() => Orders); }
        }

        public string HeaderName
        {
            get { return _headerName; }
            set { _headerName = value; RaisePropertyChanged(() => HeaderName); }
        }

        public string RevenueStr
        {
            get { return _revenueStr; }
            set { _revenueStr = value; RaisePropertyChanged(() => RevenueStr); }
        }

        public int NumberOfOrder
        {
            get { return _numberOfOrder; }
            set { _numberOfOrder = value; RaisePropertyChanged(() => NumberOfOrder); }
        }

        /// <summary>
        /// False while the bills without JIKR are being sent, which keeps the list's buttons off.
        /// </summary>
        public bool IsFiscalize
        {
            get { return _isFiscalize; }
            set { _isFiscalize = value; RaisePropertyChanged(() => IsFiscalize); }
        }

        public bool CanFiscalizeOffLine
        {
            get { return _canFiscalizeOffLine; }
            set { _canFiscalizeOffLine = value; RaisePropertyChanged(() => CanFiscalizeOffLine); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // With no usable navigation data the period resets to today, not to the earlier
            // period.
            _reportPeriod = navigationData as SelectReportPeriod
                ?? (navigationData as ReportSummaryRequest)?.ReportPeriod
                ?? TodayPeriod();
            await LoadOrders();
        }

        public async Task OpenOrdersToday()
        {
            _reportPeriod = TodayPeriod();
            await LoadOrders();
        }

        public async Task GotoSaleReceiptDetail(Order order)
        {
            await NavigationService.NavigateToAsync<SaleReceiptDetailViewModel>(new OrderReportParameter { Order = order, ReportPeriod = _reportPeriod });
        }

        public ICommand ShowAllOrdersCommand => new Command(() => ShowOrders(true));

        public ICommand ShowOffLineCommand => new Command(() => ShowOrders(false));

        public ICommand FiscalizeOffLineCommand => new Command(async () => await FiscalizeOffLineAsync());

        private static SelectReportPeriod TodayPeriod()
        {
            // Today from 00:00:00 to 23:59:59, one second before the next midnight.
            return new SelectReportPeriod { PeriodType = PeriodType.Today, FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(1).AddSeconds(-1) };
        }

        private async Task LoadOrders()
        {
            IsBusy = true;
            HeaderName = _reportPeriod.FromDate.Date == _reportPeriod.ToDate.Date
                ? _reportPeriod.FromDate.ToString("d")
                : $"{_reportPeriod.FromDate:d} - {_reportPeriod.ToDate:d}";
            // A null result becomes an empty list, so the count and revenue come out zero.
            _allOrders = await _orderService.GetOrderByPeriodAsync(_reportPeriod.FromDate, _reportPeriod.ToDate) ?? new List<Order>();
            // Revenue is taken from all orders of the period, so it does not change with the
            // filter.
            RevenueStr = _allOrders.Where(x => !x.Stornirano).Sum(x => x.FinalPrice).FormatPriceWithoutSymbol();
            ShowOrders(_showAll);
            IsBusy = false;
        }

        private void ShowOrders(bool all)
        {
            _showAll = all;
            // A null or empty Jikr marks an order that is not yet fiscalized.
            var orders = all ? _allOrders : _allOrders.Where(x => string.IsNullOrEmpty(x.Jikr)).ToList();
            Orders = new ObservableCollection<Order>(orders.OrderByDescending(x => x.OrderDate));
            NumberOfOrder = Orders.Count;
            // Sending is offered only in the filtered view and only when it holds at least one
            // order.
            CanFiscalizeOffLine = !all && Orders.Count > 0;
        }

        private async Task FiscalizeOffLineAsync()
        {
            IsBusy = true;
            IsFiscalize = false;
            var greske = 0;
            // The list is copied first and read from _allOrders. An exception counts as one
            // failure and the loop goes on, so with three orders of which one throws, the other
            // two are still sent and one alert follows.
            foreach (var order in _allOrders.Where(x => string.IsNullOrEmpty(x.Jikr)).ToList())
            {
                try
                {
                    // The manager's return value is not checked, so only an exception counts as a
                    // failure.
                    await _fiskalizacijaManager.FiskalizujAsync(order.Id);
                }
                catch (Exception)
                {
                    greske++;
                }
            }
            IsBusy = false;
            IsFiscalize = true;
            if (greske > 0)
            {
                await DialogService.ShowAlertAsync(AppResources.ErrorSendingDataToEfi, AppResources.Warning, AppResources.DialogOk);
            }
            // Reloading after the alert reads the orders again, so their new Jikr values decide
            // the filtered view.
            await LoadOrders();
        }
    }
}
