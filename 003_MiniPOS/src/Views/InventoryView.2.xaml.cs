using MiniPOS.Models;
using MiniPOS.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryView : ContentPage
    {
    //!!---- ViewModel Variable ----
    InventoryViewModel vm;

        //!!---- Constructor ----
        public InventoryView()
        {
            InitializeComponent();
            // The view model receives this page's Navigation so it can push or pop pages from the
            // inventory screen.
            BindingContext = this.vm = new InventoryViewModel(this.Navigation);
            this.Appearing += InventoryView_Appearing;
        }

        private void InventoryView_Appearing(object sender, EventArgs e)
        {
            // Runs on every appearance, so returning from another page reloads the product list.
            this.vm.GetProductList();
        }
    }
}
