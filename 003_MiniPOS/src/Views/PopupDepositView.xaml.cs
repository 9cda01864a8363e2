/*
 * A popup page collects an amount, with plus and minus toggles, and submits it through its view
 * model. When one toggle is checked, the other is cleared through the bound context and focus
 * moves to the amount box. Amounts over a limit make the device vibrate and turn the box border
 * red. On click, the amount is checked against 1000 when plus is checked and against 10000
 * otherwise, and only then is the view model's OkCommandAsync awaited.
 */
using System;
using MiniPOS.ViewModels;
using Plugin.Vibrate;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDepositView : PopupPage
    {
        private static string ErrorColor = "#FF204F";

        /// <summary>
        /// Casts the BindingContext to the view model and yields null if it is another type.
        /// </summary>
        public PopupDepositViewModel Context => BindingContext as PopupDepositViewModel;

        public PopupDepositView()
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

        private void Plus_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (plusCheck.IsChecked.HasValue)
            {
                if (plusCheck.IsChecked.Value)
                {
                    // Clearing the other toggle keeps plus and minus exclusive; unchecking plus
                    // changes nothing.
                    Context.IsMinusChecked = false;
                    numAmount.Focus();
                }
            }
        }

        private void Minus_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (minusCheck.IsChecked.HasValue)
            {
                if (minusCheck.IsChecked.Value)
                {
                    Context.IsPlusChecked = false;
                    numAmount.Focus();
                }
            }
        }

        private void Amount_ValueChanged(object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
        {
            var amount = sender as Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;
            // Applies the 1000 limit whatever toggle is set; the 10000 limit is enforced only on
            // submit.
            if (Convert.ToInt32(amount.Value) > 1000)
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                amount.BorderColor = Color.FromHex(ErrorColor);
            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            numAmount.Unfocus();
            // For example, 5000 is rejected when plus is checked but passes when minus or neither
            // is checked.
            if(plusCheck.IsChecked.HasValue && plusCheck.IsChecked.Value)
            {
                if(Convert.ToInt32(numAmount.Value) > 1000)
                {
                    CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                    numAmount.BorderColor = Color.FromHex(ErrorColor);
                    numAmount.Focus();
                    // Returning leaves the popup open with focus on the amount, and the command is
                    // skipped.
                    return;
                }
            }
            else if(Convert.ToInt32(numAmount.Value) > 10000) 
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                numAmount.BorderColor = Color.FromHex(ErrorColor);
                numAmount.Focus();
                return;
            }

            await Context.OkCommandAsync();
        }
    }
}
