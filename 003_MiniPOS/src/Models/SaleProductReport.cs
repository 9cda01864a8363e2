/*
 * Holds one product row of a sales report for binding; setting TotalPrice announces both it and
 * TotalPriceStr, its text converted to float and formatted by CurrencyHelpers.FormatPrice.
 */
using MiniPOS.Helpers;
using MiniPOS.ViewModels.Base;

namespace MiniPOS.Models
{
    public class SaleProductReport : ViewModelBase
    {
        public string ProductName { get; set; }
        /// <summary>
        /// ProductName and Quantity raise no notification, so views see only the values present
        /// when they read them.
        /// </summary>
        public decimal Quantity { get; set; }

        private decimal _totalPrice;
        public decimal TotalPrice
        {
            get => _totalPrice; 
            set
            {
                _totalPrice = value;
                RaisePropertyChanged(() => TotalPrice);
                RaisePropertyChanged(() => TotalPriceStr);
            }
        }
        public string TotalPriceStr => CurrencyHelpers.FormatPrice((float)TotalPrice);
    }
}
