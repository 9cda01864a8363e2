/*
 * Holds one tax row of a report for data binding through ViewModelBase. It has a tax name and rate
 * plus base, tax amount, total and tax total figures. Each setter stores its value and announces
 * only that property. No value here is derived from another, so whoever fills the row must set
 * every figure consistently.
 */
using MiniPOS.ViewModels.Base;

namespace MiniPOS.Models
{
    public class TaxReport : ViewModelBase
    {
        /// <summary>
        /// The backing fields are assigned only inside their matching setters, which keeps every
        /// change paired with its notification.
        /// </summary>
        private string _taxName;
        private decimal _taxRate;
        private decimal _taxBase;
        private decimal _taxAmount;
        private decimal _total;
        private decimal _taxTotal;
        public string TaxName 
        { 
            get => _taxName;
            set
            {
                _taxName = value;
                RaisePropertyChanged(() => TaxName);
            }
        }

        public decimal TaxTotal
        {
            get => _taxTotal;
            set
            {
                _taxTotal = value;
                RaisePropertyChanged(() => TaxTotal);
            }
        }
        /// <summary>
        /// TaxRate is stored as given; nothing here checks its range or recomputes TaxBase or
        /// TaxAmount from it.
        /// </summary>
        public decimal TaxRate 
        {
            get => _taxRate;
            set
            {
                _taxRate = value;
                RaisePropertyChanged(() => TaxRate);
            }
        }
        public decimal TaxBase
        {
            get => _taxBase;
            set
            {
                _taxBase = value;
                RaisePropertyChanged(() => TaxBase);
            }
        }
        public decimal TaxAmount
        {
            get => _taxAmount;
            set
            {
                _taxAmount = value;
                RaisePropertyChanged(() => TaxAmount);
            }
        }
        /// <summary>
        /// Total is independent of TaxBase and TaxAmount; no setter here adds them together.
        /// </summary>
        public decimal Total
        {
            get => _total; 
            set
            {
                _total = value;
                RaisePropertyChanged(() => Total);
            }
        }

    }
}
