/*
 * Lists the purchase orders of a report period, newest first, with their count and the formatted
 * sum of their FinalPrice; choosing one opens PurchaseReceiptDetailViewModel with that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels.Reports
{
    /// <summary>
    /// The purchase receipts of a period (today when opened without one) with their total.
    /// </summary>
    public class PurchaseReceiptSummaryViewModel : ViewModelBase
    {
        private readonly IPurchaseOrderService _purchaseOrderService;
        private ObservableCollection<PurchaseOrder> _purchaseOrders = new ObservableCollection<PurchaseOrder>();
        private SelectReportPeriod _reportPeriod;
        private string _headerName;
        private string _inboundFeeStr;
        private int _numberOfPurchaseOrder;

        public PurchaseReceiptSummaryViewModel(IPurchaseOrderService purchaseOrderService)
        {
            _purchaseOrderService = purchaseOrderService;
        }

        public ObservableCollection<PurchaseOrder> PurchaseOrders
        {
            get { return _purchaseOrders; }
            set { _purchaseOrders = value; RaisePropertyChanged(() => PurchaseOrders); }
        }

        public string HeaderName
        {
            get { return _headerName; }
            set { _headerName = value; RaisePropertyChanged(() => HeaderName); }
        }

        public string InboundFeeStr
        {
            get { return _inboundFeeStr; }
            set { _inboundFeeStr = value; RaisePropertyChanged(() => InboundFeeStr); }
        }

        public int NumberOfPurchaseOrder
        {
            get { return _numberOfPurchaseOrder; }
            set { _numberOfPurchaseOrder = value; RaisePropertyChanged(() => NumberOfPurchaseOrder); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // The period comes from a SelectReportPeriod, else from a ReportSummaryRequest, else
            // from an earlier call, else today from 00:00:00 to 23:59:59, one second before the
            // next midnight.
            _reportPeriod = navigationData as SelectReportPeriod
                ?? (navigationData as ReportSummaryRequest)?.ReportPeriod
                ?? _reportPeriod
                ?? new SelectReportPeriod { PeriodType = PeriodType.Today, FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(1).AddSeconds(-1) };
            IsBusy = true;
            // When both ends fall on the same day, as with the today default, one short date is
            // shown; otherwise the header is a range.
            HeaderName = _reportPeriod.FromDate.Date == _reportPeriod.ToDate.Date
                ? _reportPeriod.FromDate.ToString("d")
                : $"{_reportPeriod.FromDate:d} - {_reportPeriod.ToDate:d}";
            // A null result becomes an empty list, giving a count of 0 and a zero total.
            var purchaseOrders = await _purchaseOrderService.GetPurchaseOrderByPeriodAsync(_reportPeriod.FromDate, _reportPeriod.ToDate) ?? new List<PurchaseOrder>();
            // A new collection replaces the old one, so the list binding gets one change
            // notification for the whole load.
            PurchaseOrders = new ObservableCollection<PurchaseOrder>(purchaseOrders.OrderByDescending(x => x.PurchaseOrderDate));
            NumberOfPurchaseOrder = PurchaseOrders.Count;
            // Unlike the sale reports, no order is left out of the count or the total.
            InboundFeeStr = PurchaseOrders.Sum(x => x.FinalPrice).FormatPriceWithoutSymbol();
            IsBusy = false;
        }

        public async Task GotoPurchaseReceiptDetail(PurchaseOrder purchaseOrder)
        {
            // The order becomes the navigation data read by
            // PurchaseReceiptDetailViewModel.InitializeAsync.
            await NavigationService.NavigateToAsync<PurchaseReceiptDetailViewModel>(purchaseOrder);
        }
    }
}
