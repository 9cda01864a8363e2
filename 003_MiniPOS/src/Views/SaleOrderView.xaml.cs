using System;
using System.Linq;
using DataModel;
using MiniPOS.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderView : ContentPage
    {
        public SaleOrderViewModel Context => (SaleOrderViewModel) BindingContext;

        public SaleOrderView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set on every appearance, because the list control is created by InitializeComponent
            // and the view model is not.
            Context.ListView = listView;
            Context.ProductInSaleOrderListView = listView;
        }

        protected override bool OnBackButtonPressed()
        {
            SendMessage();
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void SendMessage()
        {
            // Once the order is completed no summary is sent, so listeners keep whatever they last
            // received. Otherwise the total is quantity times price per line, e.g. 2 at 3.50 plus
            // 1 at 4 gives 11.
            if (!App.IsOrderCompleted)
                MessagingCenter.Send(
                    new FooterSummary
                    {
                        TotalQuantity = Context.ProductInSaleOrders.Sum(x => x.Quantity),
                        TotalPrice = Context.ProductInSaleOrders.Sum(x => x.Quantity * x.Price)
                    },
                    AppSettings.Settings.SaleOrderItemsChanged);
        }

        private void OnPrintSwicthToggled(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // Cleared to -1 while a swipe is in progress, so no item counts as swiped until the
            // swipe ends.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            Context.ItemIndex = e.ItemIndex;
        }

        private void OnMoneyChanged(object sender, ValueEventArgs e)
        {
            Context.RecalculateReturnMoney();
        }

        private void Handle_Focused(object sender, FocusEventArgs e)
        {
            // The discount view is opened on the main thread, queued after the focus event
            // returns.
            Device.BeginInvokeOnMainThread(async () => { await Context.OpenDiscountView(); });
        }

        private void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // The combo box can report an empty string instead of null when nothing is chosen;
            // both cases clear the payment, and any other value is cast to PaymentViewModel.
            var isNull = e.Value is string text && string.IsNullOrEmpty(text);

            if (e.Value == null || isNull)
                Context.SelectedPayment = null;
            else
                Context.SelectedPayment = (PaymentViewModel)e.Value;
        }
    }
}
