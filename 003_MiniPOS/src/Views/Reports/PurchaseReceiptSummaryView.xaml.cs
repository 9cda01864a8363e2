using MiniPOS.Entity;
using MiniPOS.ViewModels.Reports;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptSummaryView : ContentPage
    {
        public PurchaseReceiptSummaryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws if BindingContext is set to another type.
        /// </summary>
        public PurchaseReceiptSummaryViewModel Context => (PurchaseReceiptSummaryViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs each time the page is shown, so the list reloads on every return.
            await Context.InitializeAsync(null);
        }

        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // Clearing the selection raises ItemSelected again with a null item, so this pattern
            // check skips that second call.
            if (e.SelectedItem is PurchaseOrder selected)
            {
                await Context.GotoPurchaseReceiptDetail(selected);
            }
        }
    }
}
