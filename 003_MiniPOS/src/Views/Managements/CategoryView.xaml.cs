#nullable disable
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryView : ContentPage
    {
        public CategoryViewModel Context => (CategoryViewModel)BindingContext;

        public CategoryView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model is given the list control on every appearance. It is assigned after
            // base.OnAppearing.
            Context.ListView = listView;
            // Any swipe left open from an earlier visit is closed again.
            listView?.ResetSwipe(false);
        }

        protected override void OnDisappearing()
        {
            // The message is sent before the base call, while the selection and the navigation
            // stack are still readable.
            SendBackSelectedCategory();
            base.OnDisappearing();
        }

        private void SendBackSelectedCategory()
        {
            // With nothing selected the caller still gets a message, carrying the default
            // category, so it always receives one of the two.
            if (listView.SelectedItem != null)
            {
                SendBackMessage(true);
                return;
            }

            SendBackMessage(false);
        }

        private void SendBackMessage(bool hasData)
        {
            var list = Navigation.NavigationStack.ToList();
            // Count - 2 is the page beneath this one, so this page must be on top with at least
            // one page under it, or ElementAt throws.
            var nextPage = list.ElementAt(list.Count - 2);

            // The caller is matched by the text of its type name, and the first match wins. A
            // caller matching none of these gets no message.
            if (nextPage.ToString().Contains("MainView"))
            {
                if (hasData)
                {
                    // If the selected item is not a Category, the cast gives null and null is
                    // sent.
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryMainView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryMainView);
                }
            }
            else if (nextPage.ToString().Contains("StockInView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryStockInView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryStockInView);
                }
            }
            else if (nextPage.ToString().Contains("InventoryView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryInventoryView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryInventoryView);
                }
            }
            else if (nextPage.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryProductsView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryProductsView);
                }
            }
            else if (nextPage.ToString().Contains("AddProductView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryAddProductView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryAddProductView);
                }
            }
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await ((CategoryViewModel)BindingContext).SearchCategory(e.NewTextValue);
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // -1 marks that no swipe has finished yet while a swipe is in progress.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // The view model acts on this index once the swipe completes.
            Context.ItemIndex = e.ItemIndex;
        }

        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var nextPage = list.ElementAt(list.Count - 2);

            // Only these callers make a pick close the page. Closing runs OnDisappearing, which
            // sends the picked item back.
            if (nextPage.ToString().Contains("MainView") || nextPage.ToString().Contains("StockInView") || nextPage.ToString().Contains("InventoryView") || nextPage.ToString().Contains("AddProductView") || nextPage.ToString().Contains("ProductsView"))
            {
                await Context.GoBack();
            }
        }
    }
}
