/*
 * Turns the orders carried by a ReportSummaryRequest into three formatted totals, leaving out
 * orders flagged Stornirano, and opens the sale receipt list for the same period.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Reports
{
    /// <summary>
    /// Totals of the bills of the reported period: sales, discounts and revenue.
    /// </summary>
    public class ReportSummaryViewModel : ViewModelBase
    {
        private ReportSummaryRequest _request;
        private string _totalMoneyOnSaleOrderStr;
        private string _deductMoneyOnSaleOrderStr;
        private string _revenueStr;

        public string TotalMoneyOnSaleOrderStr
        {
            get { return _totalMoneyOnSaleOrderStr; }
            set { _totalMoneyOnSaleOrderStr = value; RaisePropertyChanged(() => TotalMoneyOnSaleOrderStr); }
        }

        public string DeductMoneyOnSaleOrderStr
        {
            get { return _deductMoneyOnSaleOrderStr; }
            set { _deductMoneyOnSaleOrderStr = value; RaisePropertyChanged(() => DeductMoneyOnSaleOrderStr); }
        }

        public string RevenueStr
        {
            get { return _revenueStr; }
            set { _revenueStr = value; RaisePropertyChanged(() => RevenueStr); }
        }

        public override Task InitializeAsync(object navigationData)
        {
            // Other navigation data keeps the earlier request, so a repeated InitializeAsync
            // recomputes the same totals; with no request at all, every total formats zero.
            _request = navigationData as ReportSummaryRequest ?? _request;
            // Example: orders with FinalPrice 50 and 30, the second flagged Stornirano, give a
            // revenue of 50.
            var orders = (_request?.Orders ?? new List<Order>()).Where(x => !x.Stornirano).ToList();
            TotalMoneyOnSaleOrderStr = orders.Sum(x => x.TotalPrice).FormatPriceWithoutSymbol();
            DeductMoneyOnSaleOrderStr = orders.Sum(x => x.Discount).FormatPriceWithoutSymbol();
            RevenueStr = orders.Sum(x => x.FinalPrice).FormatPriceWithoutSymbol();
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null period reaches SaleReceiptSummaryViewModel as null navigation data, which there
        /// falls back to today.
        /// </summary>
        public ICommand GotoSaleReceiptSummaryCommand => new Command(async () => await NavigationService.NavigateToAsync<SaleReceiptSummaryViewModel>(_request?.ReportPeriod));
    }
}
