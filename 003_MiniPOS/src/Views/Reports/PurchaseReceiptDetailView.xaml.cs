using MiniPOS.ViewModels.Reports;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptDetailView : ContentPage
	{
		public PurchaseReceiptDetailView ()
		{
			InitializeComponent ();
            
        }

        /// <summary>
        /// Cast throws InvalidCastException if BindingContext is another type; yields null if
        /// BindingContext is unset, so OnAppearing then throws NullReferenceException.
        /// </summary>
        public PurchaseReceiptDetailViewModel Context{ get => (PurchaseReceiptDetailViewModel)BindingContext; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, so returning to this page reloads the receipt.
            await Context.InitializeAsync(null);
        }

    }
}
