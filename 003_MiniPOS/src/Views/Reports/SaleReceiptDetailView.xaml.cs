using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReceiptDetailView : ContentPage
    {
        public SaleReceiptDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast throws if BindingContext is another type.
        /// </summary>
        public ViewModels.Reports.SaleReceiptDetailViewModel Context =>
            (ViewModels.Reports.SaleReceiptDetailViewModel)this.BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning to this page reloads the receipt details;
            // ConfigureAwait(true) resumes on the UI thread.
            await this.Context.InitializeAsync(null).ConfigureAwait(true);
        }
    }
}
