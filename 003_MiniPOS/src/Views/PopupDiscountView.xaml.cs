/*
 * Code-behind for a popup where the user gives a discount either as a percentage or as an amount
 * of money. Two Syncfusion check buttons pick the mode: each handler clears the other mode's flag
 * on the view model, shows only the matching numeric box and focuses it. Value-change handlers
 * warn as the user types, with a short vibration and a red border. The OK click checks the limits
 * again and only then calls the view model's OkCommandAsync.
 */
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels;
using Plugin.Vibrate;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDiscountView : PopupPage
    {
        /// <summary>
        /// Typed view of BindingContext; it is null when the page is bound to some other type.
        /// </summary>
        public PopupDiscountViewModel Context
        {
            get { return BindingContext as PopupDiscountViewModel; }
        }

        public PopupDiscountView()
        {
            InitializeComponent();
        }
         
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Hex colour used for the border of an out-of-range numeric box.
        /// </summary>
        private static string ErrorColor = "#FF204F";
       
        /// <summary>
        /// Reacts only when the box becomes checked, since a null or false state falls through both
        /// tests, and switches the popup to the percentage input.
        /// </summary>
        private void Percentage_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (percentageDiscount.IsChecked.HasValue)
            {
                if (percentageDiscount.IsChecked.Value)
                {
                    Context.IsDiscountMoneyChecked = false;
                    numPercentage.IsVisible = true;
                    numMoney.IsVisible = false;
                    numPercentage.Focus();
                }
            }   
        }

        /// <summary>
        /// Mirror of the percentage handler: it clears IsPercentageChecked and shows only the money
        /// box.
        /// </summary>
        private void Money_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {        
            if (moneyDiscount.IsChecked.HasValue)
            {
                if (moneyDiscount.IsChecked.Value)
                {
                    Context.IsPercentageChecked = false;
                    numPercentage.IsVisible = false;
                    numMoney.IsVisible = true;
                    numMoney.Focus();
                }
            }
        }

        /// <summary>
        /// Warns only for values over 100; 100 itself is accepted.
        /// </summary>
        private void Percentage_ValueChanged(object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
        {
            var val = sender as Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;
            if (Convert.ToInt32(val.Value) > 100)
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                val.BorderColor = Color.FromHex(ErrorColor);
            }
        }

        /// <summary>
        /// The limit is the order's TotalMoney, so a discount equal to the total passes; with a
        /// total of 50000, 50001 triggers the warning.
        /// </summary>
        private void DiscountMoney_ValueChanged(object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
        {
            var val = sender as Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;
            if (Convert.ToInt64(val.Value) > Context.PopupDiscountInfo.TotalMoney)
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                val.BorderColor = Color.FromHex(ErrorColor);
            }
        }

        /// <summary>
        /// Re-validates on confirm, because the value-change warnings do not block input.
        /// </summary>
        async void Handle_Clicked(object sender, EventArgs e)
        {
            numPercentage.Unfocus();
            numMoney.Unfocus();

            // A null IsChecked counts as unchecked here, so the money branch runs.
            if (percentageDiscount.IsChecked.HasValue && percentageDiscount.IsChecked.Value)
            {
                if (Convert.ToInt32(numPercentage.Value) <= 100)
                {
                    await Context.OkCommandAsync();
                }
                else
                {
                    CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                    numPercentage.BorderColor = Color.FromHex(ErrorColor);
                    numPercentage.Focus();
                }
            }
            else
            {
                // Same rule as DiscountMoney_ValueChanged. On failure the popup stays open and the
                // money box is refocused.
                if (Convert.ToInt64(numMoney.Value) <= Context.PopupDiscountInfo.TotalMoney)
                {
                    await Context.OkCommandAsync();
                }
                else
                {
                    CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                    numMoney.BorderColor = Color.FromHex(ErrorColor);
                    numMoney.Focus();
                }
            }
        }
    }
}
