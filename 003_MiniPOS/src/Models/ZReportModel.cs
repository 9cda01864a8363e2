using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MiniPOS.Models
{
    /// <summary>
    /// The Z report as the report screen shows it: totals, sold products, discounts, payments and
    /// taxes. The report view model fills it in place, so each change is raised to the screen.
    /// </summary>
    public class ZReportModel : INotifyPropertyChanged
    {
        decimal _totalSales, _tax, _totalNetSales;
        List<SaleProductReport> _saleProducts;
        DiscountReport _discountReport;
        List<PaymentReport> _paymentReports;
        List<TaxReport> _taxReports;

        public event PropertyChangedEventHandler PropertyChanged;

        public decimal TotalSales { get => _totalSales; set => Set(ref _totalSales, value); }
        public decimal Tax { get => _tax; set => Set(ref _tax, value); }
        public decimal TotalNetSales { get => _totalNetSales; set => Set(ref _totalNetSales, value); }
        public List<SaleProductReport> SaleProducts { get => _saleProducts; set => Set(ref _saleProducts, value); }
        public DiscountReport DiscountReport { get => _discountReport; set => Set(ref _discountReport, value); }
        public List<PaymentReport> PaymentReports { get => _paymentReports; set => Set(ref _paymentReports, value); }
        public List<TaxReport> TaxReports { get => _taxReports; set => Set(ref _taxReports, value); }

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
