using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.AppSettings;
using Xamarin.Forms;
using MiniPOS.Models;
using ListView = Syncfusion.ListView.XForms.SfListView;
using CellHolder = Xamarin.Forms.SwipeItem;
using MiniPOS.ViewModels;
using static MiniPOS.ViewModels.PurchaseOrderViewModel;
using static MiniPOS.ViewModels.CashRegisterViewModel;

using FFImageLoading.Forms;

using FFImageLoading;
using DataModel;

using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderView : ContentPage
    {
        public Task<ProductInPurchaseOrder> PageClosedTask { get { return PageClosedTaskCompletionSource.Task; } }
        public TaskCompletionSource<ProductInPurchaseOrder> PageClosedTaskCompletionSource { get; set; }

        public PurchaseOrderView()
        {
            InitializeComponent();
            PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInPurchaseOrder>();
            MessagingCenter.Subscribe<string>(this, "PopupUpdateItemInPurchaseOrderViewModel", (args) =>
            {
                // The message can arrive off the UI thread, so the swipe reset is marshalled to
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    productInPurchaseOrderList.ResetSwipe();
                });
            });
        }

        /// <summary>
        /// This throws if BindingContext is set to another type.
        /// </summary>
        public PurchaseOrderViewModel Context => (PurchaseOrderViewModel)BindingContext;

        protected override bool OnBackButtonPressed()
        {
            // The summary is sent before the base handler navigates back.
            SendMessage();
            return base.OnBackButtonPressed();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is handed to the view model on every appearance.
            Context.ProductInPurchaseOrderListView = productInPurchaseOrderList;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void SendMessage()
        {
            // The summary is broadcast only while the order is unfinished. For example, rows of 2
            // at 3.5 and 1 at 4 give TotalQuantity 3 and TotalPrice 11.
            if (!App.IsOrderCompleted)
            {
                MessagingCenter.Send<FooterSummary>(new FooterSummary
                {
                    TotalQuantity = (float)Context.ProductInPurchaseOrders.Sum(x => x.PurchaseQuantity),
                    TotalPrice = Context.ProductInPurchaseOrders.Sum(x => x.PurchaseQuantity * x.PurchasePrice)

                }, Settings.PurchaseOrderItemsChanged);
            }
        }

        private void OnPrintSwicthToggled(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void ListView_OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void ListView_OnItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // A swipe in progress clears the index so that no row counts as swiped until the swipe
            // ends and records its row.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            Context.ItemIndex = e.ItemIndex;
        }

        private void OnMoneyChanged(object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
        {
            Context.RecalculateReturnMoney();
        }

        private async void Handle_Focused(object sender, FocusEventArgs e)
        {
            await Context.OpenDiscountView();
        }
    }
}
