/*
 * Holds one payment row of a report for data binding through ViewModelBase notifications. Amount
 * drives two derived values: HasPayment, which its setter updates, and AmountStr, the Amount
 * converted to float and formatted by CurrencyHelpers.FormatPrice. Both Amount and AmountStr are
 * announced after each set. PaymentName and PaymentInt are plain values that announce themselves.
 */
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.ViewModels.Base;

namespace MiniPOS.Models
{
    /// <summary>
    /// Payment line; HasPayment follows Amount.
    /// </summary>
    public class PaymentReport : ViewModelBase
    {

        private decimal _amount;
        public decimal Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                // Any amount above zero, such as 0.50, makes HasPayment true.
                // It is set before Amount's notifications fire.
                HasPayment = value > 0;
                RaisePropertyChanged(() => Amount);
                RaisePropertyChanged(() => AmountStr);
            }
        }

        private string _paymentName;
        public string PaymentName
        {
            get => _paymentName;
            set
            {
                _paymentName = value;
                RaisePropertyChanged(() => PaymentName);
            }
        }

        private int _paymentInt;
        public int PaymentInt
        {
            get => _paymentInt;
            set
            {
                _paymentInt = value;
                RaisePropertyChanged(() => PaymentInt);
            }
        }
        /// <summary>
        /// AmountStr has no field and is recomputed on each read, which is why the Amount setter
        /// raises its notification.
        /// </summary>
        public string AmountStr => CurrencyHelpers.FormatPrice((float)Amount);

        private bool _hasPayment;
        public bool HasPayment
        {
            get => _hasPayment;
            set
            {
                // The setter calls RaisePropertyChanged on every set, even when the value is
                // unchanged.
                _hasPayment = value;
                RaisePropertyChanged(() => HasPayment);
            }
        }
    }
}
