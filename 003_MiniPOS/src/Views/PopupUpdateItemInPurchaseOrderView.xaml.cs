using MiniPOS.Models;
using MiniPOS.ViewModels;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfNumericUpDown.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    public partial class PopupUpdateItemInPurchaseOrderView : PopupPage
    {
        /// <summary>
        /// Both OK and Cancel raise this; the listener checks IsCancel to tell them apart.
        /// </summary>
        public EventHandler CloseButtonEventHandler { get; set; }

        
        public ProductInPurchaseOrder PopupResult { get; set; }


        public bool IsCancel { get; set; }

        public PopupUpdateItemInPurchaseOrderViewModel Context => BindingContext as PopupUpdateItemInPurchaseOrderViewModel;

        /// <summary> Gets the task that represents the popup dismissal event and holds the result of the popup.</summary>
        public Task<ProductInPurchaseOrder> PageClosedTask => PageClosedTaskCompletionSource.Task;

        /// <summary> Gets or sets the task source used to generate a task from the popup dismissal event and holds the result of the popup.</summary>
        public TaskCompletionSource<ProductInPurchaseOrder> PageClosedTaskCompletionSource { get; set; }
        public PopupUpdateItemInPurchaseOrderView()
        {
            InitializeComponent();

            PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInPurchaseOrder>();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void Cancel_Clicked(object sender, EventArgs eventArgs)
        {
            // PopupResult keeps its earlier value on cancel.
            IsCancel = true;
            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        private void Ok_Clicked(object sender, EventArgs eventArgs)
        {
            IsCancel = false;

            // Dropping focus lets a value still being typed reach the bound item before it is read
            // below.
            NumericUpDownQuantity.Unfocus();
            NumericTextBoxPrice.Unfocus();


            // BindingContext must be a PopupUpdateItemInPurchaseOrderViewModel here, or Context is
            // null.
            PopupResult = Context.ProductInPurchaseOrder;
            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        private void Handle_ValueChanged(object sender, ValueEventArgs e)
        {
            // Every value change gives its own 100 ms pulse.
            Plugin.Vibrate.CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
        }
    }
}
