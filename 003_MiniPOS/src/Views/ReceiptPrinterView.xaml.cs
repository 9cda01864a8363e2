/*
 * Each time the page appears, its view model reloads its data, so changes made elsewhere show up
 * when the user returns.
 */
using MiniPOS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPrinterView : ContentPage
    {
        public ReceiptPrinterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if BindingContext is not a ReceiptPrinterViewModel.
        /// </summary>
        private ReceiptPrinterViewModel Context => (ReceiptPrinterViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Context.InitializeAsync(null);
        }
    }
}
