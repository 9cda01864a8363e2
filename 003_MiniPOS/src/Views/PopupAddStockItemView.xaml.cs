/*
 * Popup page where the user enters a stock item for a purchase order. Both the OK and Cancel
 * buttons set IsCancel and raise CloseButtonEventHandler. OK also stores the view model's
 * ProductInPurchaseOrder in PopupResult. PageClosedTask wraps a completion source created with the
 * page, which callers can await.
 */
using System;
using System.Threading.Tasks;
using MiniPOS.Models;
using MiniPOS.ViewModels;
using Plugin.Vibrate;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfNumericUpDown.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAddStockItemView : PopupPage
    {
        /// <summary>
        /// Raised by both buttons, so a handler checks IsCancel to tell which one closed the popup.
        /// </summary>
        public EventHandler CloseButtonEventHandler { get; set; }
        public ProductInPurchaseOrder PopupResult { get; set; }
        public bool IsCancel { get; set; }
        /// <summary>
        /// Null when the binding context is any other type.
        /// </summary>
        public PopupAddStockItemViewModel Context => BindingContext as PopupAddStockItemViewModel;

        public Task<ProductInPurchaseOrder> PageClosedTask => PageClosedTaskCompletionSource.Task;
        public TaskCompletionSource<ProductInPurchaseOrder> PageClosedTaskCompletionSource { get; set; }

        public PopupAddStockItemView()
        {
            InitializeComponent();
            // Each page instance gets its own completion source, so PageClosedTask belongs to this
            // popup alone.
            PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInPurchaseOrder>();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        void Cancel_Clicked(System.Object sender, System.EventArgs eventArgs)
        {
            // PopupResult is not cleared here, so a value set by an earlier OK stays.
            IsCancel = true;
            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        void Ok_Clicked(System.Object sender, System.EventArgs eventArgs)
        {
            IsCancel = false;

            QuantityNumericUpDown.Unfocus();
            NumericTextBoxPrice.Unfocus();

            PopupResult = Context.ProductInPurchaseOrder;
            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        void Handle_ValueChanged(System.Object sender, Syncfusion.SfNumericUpDown.XForms.ValueEventArgs e)
        {
            // Each value change of the numeric control vibrates the device for 100 ms.
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
        }
    }
}
