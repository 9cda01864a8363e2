/*
 * Code-behind for a deposit entry page with a plus and a minus checkbox and a numeric amount box.
 * Checking one box clears the other through the view model and moves focus to the amount. Amounts
 * over a limit trigger a short vibration and a red border. The button handler checks the amount
 * against a limit that depends on the sign and only then calls the view model's OkCommandAsync.
 */
using System;
using Syncfusion.XForms.Buttons;
using MiniPOS.ViewModels;
using Plugin.Vibrate;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDepositView : Xamarin.Forms.ContentPage
    {
        private static string ErrorColor = "#FF204F";
        /// <summary>
        /// Null unless BindingContext is an AddDepositViewModel; every handler below relies on it
        /// being set.
        /// </summary>
        public AddDepositViewModel Context => BindingContext as AddDepositViewModel;
        public AddDepositView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        void Plus_StateChanged(object sender, StateChangedEventArgs e)
        {
            // A null IsChecked is ignored, and so is unchecking; only checking a box changes
            // anything.
            if (plusCheck.IsChecked.HasValue)
            {
                if (plusCheck.IsChecked.Value)
                {
                    Context.IsMinusChecked = false;
                    numAmount.Focus();
                }
            }
        }

        void Minus_StateChanged(object sender, StateChangedEventArgs e)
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

        void Amount_ValueChanged(object sender, ValueEventArgs e)
        {
            var element = sender as SfNumericTextBox;
            var num = Convert.ToInt32(element.Value);
            // This flags values above 1000 whatever the sign, even though a minus entry is allowed
            // up to 10000 on submit.
            if (num > 1000)
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                element.BorderColor = Color.FromHex(ErrorColor);
            }
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            numAmount.Unfocus();
            // The limit is 1000 when plus is checked and 10000 otherwise, including when neither
            // box is checked. For example, 5000 is rejected under plus but submitted under minus.
            if (plusCheck.IsChecked.HasValue && plusCheck.IsChecked.Value)
            {
                var num = Convert.ToInt32(numAmount.Value);
                if (num > 1000)
                {
                    CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                    numAmount.BorderColor = Color.FromHex(ErrorColor);
                    numAmount.Focus();
                    // Returning here skips OkCommandAsync, so nothing is submitted.
                    return;
                }
            }
            else
            {
                var num = Convert.ToInt32(numAmount.Value);
                if (num > 10000)
                {
                    CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                    numAmount.BorderColor = Color.FromHex(ErrorColor);
                    numAmount.Focus();
                    return;
                }
            }
            await Context.OkCommandAsync();
        }
    }
}
