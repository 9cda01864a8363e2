/*
 * Holds one discount row of a report for binding through ViewModelBase notifications; setting
 * Total also sets HasDiscount from it and announces Total and TotalStr, which converts Total to
 * float and formats it with CurrencyHelpers.FormatPrice.
 */
using MiniPOS.Helpers;
using MiniPOS.ViewModels.Base;

namespace MiniPOS.Models
{
    public class DiscountReport : ViewModelBase
    {
        /// <summary>
        /// Quantity raises no change notification, so a bound view sees only the value present when
        /// it reads it.
        /// </summary>
        public decimal Quantity { get; set; }

        private decimal _total;
        public decimal Total
        {
            get => _total;
            set
            {
                _total = value;
                // Any total above zero, such as 0.75, gives true; zero and negatives give false.
                HasDiscount = value > 0;
                RaisePropertyChanged(() => Total);
                RaisePropertyChanged(() => TotalStr);
            }
        }
        public string TotalStr => CurrencyHelpers.FormatPrice((float)Total);

        private bool _hasDiscount;
        public bool HasDiscount
        {
            get => _hasDiscount;
            set
            {
                _hasDiscount = value;
                RaisePropertyChanged(() => HasDiscount);
            }
        }
    }
}
