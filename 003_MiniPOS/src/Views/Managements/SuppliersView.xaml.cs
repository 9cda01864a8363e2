using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuppliersView : ContentPage
    {
        public SuppliersView()
        {
            InitializeComponent();
        }

        public SuppliersViewModel Context => (SuppliersViewModel) BindingContext;

        protected override void OnAppearing()
        {
            base.OnAppearing(); 
            
            // The view model needs the live list control, and it is reassigned each time the page
            // shows.
            Context.ListView = supplierListView;

            supplierListView?.ResetSwipe(false);
            
            // Loading runs off the UI thread so the page can appear at once. IsBusy is set from
            // that background thread.
            Task.Run(async () =>
            {
                IsBusy = true;

                await Context.LoadData();
                
                IsBusy = false;
            });

        }
        
        protected override void OnDisappearing()
        {
            
            // This runs before the base call so the caller gets its supplier while this page is
            // still on the stack.
            SendBackSelectedSupplier();
            
            base.OnDisappearing();
        }

        private void SendBackSelectedSupplier()
        {
            if (supplierListView.SelectedItem != null)
            {
                SendBackMessage(true);
                return;
            }

            SendBackMessage(false);
        }

        /// <summary>
        /// Sends the chosen supplier, or Settings.DefaultSupplier when hasData is false, to the
        /// screen directly below this one, using a separate message key per caller. A caller that
        /// isn't matched gets no message.
        /// </summary>
        private void SendBackMessage(bool hasData)
        {
            var list = Navigation.NavigationStack.ToList();
            // Count - 2 is the page under this one. This only works while this page is still on
            // top of the stack, so it throws if the page is the stack root.
            var previousPage = list.ElementAt(list.Count - 2);

            if (previousPage.ToString().Contains("StockInView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierStockInView);
                    return;
                }
                
                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierStockInView);
                return;
            }

            if (previousPage.ToString().Contains("PurchaseOrderView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierPurchaseOrderView);
                    return;
                }
                
                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierPurchaseOrderView);
                return;
            }

            // "AddProductView" also contains "ProductsView", so an AddProductView caller is caught
            // here and gets the ProductsView key. The AddProductView branch below is reached only
            // if the name contains "AddProductView" but not "ProductsView".
            if (previousPage.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierProductsView);
                    return;
                }
                
                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierProductsView);
                return;
            }

            if (previousPage.ToString().Contains("AddProductView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierAddProductView);
                    return;
                }

                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierAddProductView);
            }
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await Context.SearchSupplier(e.NewTextValue);
        }


        #region Swipe administration features

        private void Handle_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // -1 means no row is swiped until the swipe ends.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            Context.ItemIndex = e.ItemIndex;
        }
        
        #endregion

        /// <summary>
        /// Picking a row pops the page, and OnDisappearing then sends the selection back. This
        /// applies only when one of the known screens opened this page.
        /// </summary>
        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var previousPage = list.ElementAt(list.Count - 2);
            
            if (previousPage.ToString().Contains("StockInView") ||
                previousPage.ToString().Contains("PurchaseOrderView") ||
                previousPage.ToString().Contains("ProductsView") ||
                previousPage.ToString().Contains("AddProductView"))
            {
                await Context.GoBack();
            } 
        }
    }
}
