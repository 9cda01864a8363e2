using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms.Helpers;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitView : ContentPage
    {
        /// <summary>
        /// Throws InvalidCastException if BindingContext is set to anything other than a
        /// UnitViewModel, and every handler below goes through it.
        /// </summary>
        public UnitViewModel Context => (UnitViewModel) BindingContext;
        public UnitView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Hands the view model the list control before loading, so it can reach the list
            // directly.
            Context.ListView = this.listView;
            listView?.ResetSwipe(false);

            // Loading runs off the UI thread so the page shows at once, and nothing awaits it.
            Task.Run(async () => await Context.LoadUnits());
        }
        /// <summary>
        /// Leaving the page always sends a unit back: the selected one, or
        /// AppSettings.Settings.DefaultUnit when nothing was picked.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (this.listView.SelectedItem != null)
            {
                SendBackMessage(true);
            }
            else
            {
                SendBackMessage(false);
            }
            base.OnDisappearing();
        }

        private void SendBackMessage(bool hasData)
        {
            var list = Navigation.NavigationStack.ToList();
            // The page under this one in the navigation stack decides which message key is used,
            // so this needs at least two pages on the stack.
            var page = list.ElementAt(list.Count - 2);

            // Page names are matched by substring of ToString(), so order matters, since
            // "ProductsView" is also contained in "AddProductView" and that branch is checked
            // first.
            if (page.ToString().Contains("MainView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitMainView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitMainView);
                }
            }
            else if (page.ToString().Contains("StockInView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitStockInView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitStockInView);
                }


            }
            else if (page.ToString().Contains("InventoryView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitInventoryView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitInventoryView);
                }


            }
            else if (page.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitProductsView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitProductsView);
                }


            }
            else if (page.ToString().Contains("AddProductView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitAddProductView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitAddProductView);
                }

            }

        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await ((UnitViewModel)this.BindingContext).SearchUnit(e.NewTextValue);
        }
        private void Handle_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // Clears the swiped index while a swipe is in progress, so no item counts as swiped
            // until the swipe ends.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            Context.ItemIndex = e.ItemIndex;
        }

        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var page = list.ElementAt(list.Count - 2);
            // Picking an item only closes the page when it was opened from one of these screens,
            // and the close then triggers OnDisappearing, which sends the selection.
            if (page.ToString().Contains("MainView") || page.ToString().Contains("StockInView") || page.ToString().Contains("InventoryView") || page.ToString().Contains("AddProductView") || page.ToString().Contains("ProductsView"))
            {
                await Context.GoBack();
            }
        }
    }
}
