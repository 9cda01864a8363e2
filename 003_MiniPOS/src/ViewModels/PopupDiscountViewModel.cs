/*
 * Backs the popup that edits a whole-bill discount, either as a percentage or as a cash amount.
 * InitializeAsync copies the incoming PopupDiscountInfo and sets the two check flags from its
 * type. OkCommandAsync builds a new PopupDiscountInfo whose type depends only on
 * IsPercentageChecked, sends it, and closes the popup. Cancel only closes, so no message is sent
 * and the receiver keeps its previous discount.
 */
using DataModel;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Pop-up for a discount on the whole bill, as a percentage or an amount, sent back through
    /// MessagingCenter under the key "PopupDiscountInfo".
    /// </summary>
    public class PopupDiscountViewModel : ViewModelBase
    {
        /// <summary>
        /// Opened without data, the type is cash and both check flags are false.
        /// </summary>
        PopupDiscountInfo _popupDiscountInfo = new PopupDiscountInfo { DiscountType = DiscountType.Cash };
        /// <summary>
        /// The two flags are kept opposite only by InitializeAsync. OkCommandAsync reads
        /// IsPercentageChecked alone.
        /// </summary>
        bool _isPercentageChecked;
        bool _isDiscountMoneyChecked;

        public bool IsPercentageChecked
        {
            get { return _isPercentageChecked; }
            set
            {
                _isPercentageChecked = value;
                RaisePropertyChanged(() => IsPercentageChecked);
            }
        }

        public bool IsDiscountMoneyChecked
        {
            get { return _isDiscountMoneyChecked; }
            set
            {
                _isDiscountMoneyChecked = value;
                RaisePropertyChanged(() => IsDiscountMoneyChecked);
            }
        }

        public PopupDiscountInfo PopupDiscountInfo
        {
            get { return _popupDiscountInfo; }
            set
            {
                _popupDiscountInfo = value;
                RaisePropertyChanged(() => PopupDiscountInfo);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            if (navigationData is PopupDiscountInfo popupDiscountInfo)
            {
                // A copy: the bill keeps its discount until OK sends the new one.
                PopupDiscountInfo = new PopupDiscountInfo { DiscountType = popupDiscountInfo.DiscountType, DiscountAmount = popupDiscountInfo.DiscountAmount, Percentage = popupDiscountInfo.Percentage, TotalMoney = popupDiscountInfo.TotalMoney };
                IsPercentageChecked = popupDiscountInfo.DiscountType == DiscountType.Percentage;
                // One of the two options is always checked after initializing.
                IsDiscountMoneyChecked = !IsPercentageChecked;
            }
            // Completes at once, because nothing here is asynchronous.
            await Task.FromResult(true);
        }

        public async Task OkCommandAsync()
        {
            // A new object is sent, so the popup's copy is not shared with the receiver. The
            // amount and the percentage are both sent whatever the type.
            MessagingCenter.Send(new PopupDiscountInfo()
            {
                DiscountType = IsPercentageChecked ? DiscountType.Percentage : DiscountType.Cash,
                DiscountAmount = PopupDiscountInfo.DiscountAmount,
                Percentage = PopupDiscountInfo.Percentage,
                TotalMoney = PopupDiscountInfo.TotalMoney
            }, "PopupDiscountInfo");

            // Passing true animates the close.
            await PopupNavigation.Instance.PopAsync(true);
        }

        public ICommand CancelCommand => new Command(async () => await CancelCommandAsync());

        async Task CancelCommandAsync()
        {
            // Closes without sending, so the bill's discount stays as it was.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
