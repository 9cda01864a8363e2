using MiniPOS.Entity;
using MiniPOS.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReceiptSummaryView : ContentPage
    {
        public SaleReceiptSummaryView()
        {
            InitializeComponent();
        }
        public SaleReceiptSummaryViewModel Context
        {
            get
            {
                // Throws if BindingContext holds another type, and returns null while it is unset.
                return (SaleReceiptSummaryViewModel)BindingContext;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }




        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            // Clearing the selection above raises this handler again with a null item, which the
            // check skips; clearing also lets the same receipt be tapped twice in a row.
            var item = e.SelectedItem as Order;
            if (item != null)
            {
                await Context.GotoSaleReceiptDetail(item);
            }
        }

        private async void Button_Clicked(object sender, System.EventArgs e)
        {
            await Context.OpenOrdersToday();
        }
    }
}
