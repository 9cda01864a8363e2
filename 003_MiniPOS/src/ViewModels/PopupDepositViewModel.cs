/*
 * Backs a popup that edits a deposit's direction and amount. InitializeAsync takes a
 * PopupDepositInfo from navigation data and turns its DepositType into two checkbox flags.
 * OkCommandAsync sends a newly built PopupDepositInfo through MessagingCenter under the
 * "PopupDepositInfo" message key, then pops the top popup; cancelling only pops it. Subscribers
 * therefore get a fresh object, not the one passed in.
 */
using DataModel;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class PopupDepositViewModel : ViewModelBase
    {
        PopupDepositInfo _popupDepositInfo;
        bool _isPlusChecked;
        bool _isMinusChecked;

        public PopupDepositViewModel( )
        {
        }

        public bool IsPlusChecked
        {
            get { return _isPlusChecked; }
            set
            {
                _isPlusChecked = value;
                RaisePropertyChanged(() => IsPlusChecked);
            }
        }

        public bool IsMinusChecked
        {
            get { return _isMinusChecked; }
            set
            {
                _isMinusChecked = value;
                RaisePropertyChanged(() => IsMinusChecked);
            }
        }

        public PopupDepositInfo PopupDepositInfo
        {
            get { return _popupDepositInfo; }
            set
            {
                _popupDepositInfo = value;
                RaisePropertyChanged(() => PopupDepositInfo);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            if (navigationData is PopupDepositInfo popupDepositInfo)
            {
                PopupDepositInfo = popupDepositInfo;
                // If DepositType is neither Plus nor Minus, both flags stay false.
                IsPlusChecked = popupDepositInfo.DepositType == DepositType.Plus;
                IsMinusChecked = popupDepositInfo.DepositType == DepositType.Minus;
            }
            await Task.FromResult(true);
        }

        public async Task OkCommandAsync()
        {
            // The direction is Minus whenever Plus is unchecked, including when both flags are
            // false. The amount comes from the bound PopupDepositInfo, so InitializeAsync must
            // have set it first.
            MessagingCenter.Send<PopupDepositInfo>(new PopupDepositInfo() { DepositType = (IsPlusChecked ? DepositType.Plus : DepositType.Minus), Amount = PopupDepositInfo.Amount }, "PopupDepositInfo");

            await PopupNavigation.Instance.PopAsync(true);
        }

        public ICommand CancelCommand => new Command(async () => await CancelCommandAsync());

        async Task CancelCommandAsync()
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
