using System;
using System.Threading.Tasks;
using MiniPOS.Models;
using MiniPOS.ViewModels;
using Plugin.Vibrate;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MiniPOS.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupUpdateItemInSaleOrderView : PopupPage
    {

        public ProductInSaleOrder PopupResult { get; set; }

        public bool IsCancel { get; set; }

        public PopupUpdateItemInSaleOrderViewModel Context
        {
            get
            {
                return BindingContext as PopupUpdateItemInSaleOrderViewModel;
            }
        }

        public Task<ProductInSaleOrder> PageClosedTask { get { return PageClosedTaskCompletionSource.Task; } }
        public TaskCompletionSource<ProductInSaleOrder> PageClosedTaskCompletionSource { get; set; }

        public EventHandler CloseButtonEventHandler { get; set; }


        public PopupUpdateItemInSaleOrderView()
        {
            InitializeComponent();
            PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInSaleOrder>();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void Cancel_Clicked(object sender, EventArgs eventArgs)
        {
            IsCancel = true;
            // Both buttons raise the same handler, so subscribers must read IsCancel to tell
            // cancel from confirm.
            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        private void Ok_Clicked(object sender, EventArgs eventArgs)
        {
            IsCancel = false;
            // Unfocus both fields before PopupResult is read, so a value still being typed is
            // committed first.
            QuantityNumericUpDown.Unfocus();
            NumericTextBoxPrice.Unfocus();

            PopupResult = Context.ProductInSaleOrder;

            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        async void Handle_ValueChanged(object sender, Syncfusion.SfNumericUpDown.XForms.ValueEventArgs e)
        {
            // Convert.ToInt32 rounds a fractional value to the nearest even integer, so 2.5
            // becomes 2 and 3.5 becomes 4.
            var selectedValue = Convert.ToInt32(e.Value);
            // The handler is async void, so checks for quick successive changes can overlap and
            // finish out of order.
            var isValid = await Context.IsQuantityValid(selectedValue);
            if (!isValid)
            {
                QuantityNumericUpDown.Value = (int)e.OldValue;
            }
            else
            {
                CrossVibrate.Current.Vibration(System.TimeSpan.FromMilliseconds(100));
            }
        }
    }
}
