/*
 * Code-behind for a Xamarin.Forms page that lists customers in a Syncfusion list view, with its
 * row and right-swipe templates built in code. Each time the page appears, it starts the view
 * model's data load in the background and gives the view model the list view. Search text and
 * swipe events are passed on to the view model. Picking a row makes the view model go back when
 * the previous page is one of three known callers. When the page disappears, it sends the selected
 * customer, or the default customer if none is selected, through MessagingCenter under a message
 * key that depends on that previous page.
 */
#nullable enable

using MiniPOS.ViewModels.Managements;
using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.Entity;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomersView : ContentPage
    {
        /// <summary>
        /// A cast rather than "as", so a BindingContext of another type throws InvalidCastException
        /// on first use.
        /// </summary>
        public CustomersViewModel Context => (CustomersViewModel)BindingContext;

        public CustomersView()
        {
            InitializeComponent();
            customerListView.ItemTemplate = LoadDataTemplate();
            // The factory gets this page through parentValues, so the swipe template content can
            // reach the page.
            customerListView.RightSwipeTemplate = new DataTemplate(new RightSwipeTemplateFactory { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The load runs on a thread-pool thread and is not awaited, so OnAppearing returns at
            // once and any exception from LoadData is not observed here.
            _ = Task.Run(async () =>
            {
                await Context.LoadData();
            });

            Context.ListView = customerListView;
            // Closes any row left swiped open from an earlier visit.
            customerListView?.ResetSwipe(false);
        }

        protected override void OnDisappearing()
        {
            // The send happens on every disappearance, so the caller receives a customer even when
            // the user leaves without selecting one.
            SendBackSelectedCustomer();

            base.OnDisappearing();
        }

        private void SendBackSelectedCustomer()
        {
            // No selection becomes hasData false, which makes SendBackMessage send DefaultCustomer
            // instead.
            if (customerListView.SelectedItem == null)
            {
                SendBackMessage(false);
                return;
            }

            SendBackMessage(true);
        }

        private void SendBackMessage(bool hasData)
        {
            var list = Navigation.NavigationStack.ToList();
            // Takes the page just below the top of the stack. For example, with the stack
            // [MainView, CustomersView], Count is 2 and index 0 gives MainView. A stack with fewer
            // than two pages makes ElementAt throw.
            var lastView = list.ElementAt(list.Count - 2);

            // Callers are matched by a substring of the page's ToString text. A page that matches
            // none of the three branches receives no message.
            if (lastView.ToString().Contains("MainView"))
            {
                if (hasData)
                {
                    Xamarin.Forms.MessagingCenter.Send(
                      customerListView.SelectedItem as Customer,
                      AppSettings.Settings.SelectedCustomerMainView);
                }
                else
                {
                    Xamarin.Forms.MessagingCenter.Send(
                      AppSettings.Settings.DefaultCustomer,
                      AppSettings.Settings.SelectedCustomerMainView);
                }
            }
            else if (lastView.ToString().Contains("SaleOrderView"))
            {
                if (hasData)
                {
                    Xamarin.Forms.MessagingCenter.Send(
                      customerListView.SelectedItem as Customer,
                      AppSettings.Settings.SelectedCustomerSaleOrderView);
                }
                else
                {
                    Xamarin.Forms.MessagingCenter.Send(
                      AppSettings.Settings.DefaultCustomer,
                      AppSettings.Settings.SelectedCustomerSaleOrderView);
                }
            }
            else if (lastView.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    Xamarin.Forms.MessagingCenter.Send(
                      customerListView.SelectedItem as Customer,
                      AppSettings.Settings.SelectedCustomerProductsView);
                }
                else
                {
                    Xamarin.Forms.MessagingCenter.Send(
                      AppSettings.Settings.DefaultCustomer,
                      AppSettings.Settings.SelectedCustomerProductsView);
                }
            }
        }

        /// <summary>
        /// Runs on every text change, so each keystroke starts a search, and earlier searches are
        /// not cancelled here.
        /// </summary>
        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await Context.SearchCustomer(e.NewTextValue);
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // -1 marks that no swiped row is known while a swipe is in progress.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Records which row was swiped once the swipe settles.
            Context.ItemIndex = e.ItemIndex;
        }


        /// <summary>
        /// Navigates back only for the same three callers that SendBackMessage handles. Going back
        /// fires OnDisappearing, which then sends the chosen customer.
        /// </summary>
        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var lastView = list.ElementAt(list.Count - 2);

            if (lastView.ToString().Contains("MainView") || lastView.ToString().Contains("SaleOrderView") || lastView.ToString().Contains("ProductsView"))
            {
                 await Context.GoBack();
            }
        }

        /// <summary>
        /// Each row is an outer grid with a star-sized content row and a 1-unit separator row. The
        /// name and phone labels share column 1 of an inner grid whose two rows split the height
        /// evenly at 5* each.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            #region Templates for display in the grid mode

            return new DataTemplate(() =>
            {
                Grid grid = new Grid { RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                Grid contentGrid = new Grid();
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
                // This Auto column holds no child, so it collapses to zero width.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // The style is looked up by key in the application resources, so a missing key
                // throws when a row is created.
                var CustomerNameLabel = new Label
                {
                    Style = (Style)App.Current.Resources["CustomerNameStyle"],
                };
                CustomerNameLabel.SetBinding(Label.TextProperty, "Name");
                CustomerNameLabel.SetValue(Grid.RowProperty, 0);
                CustomerNameLabel.SetValue(Grid.ColumnProperty, 1);
                contentGrid.Children.Add(CustomerNameLabel);

                var PhoneNumberLabel = new Label { Style = (Style)App.Current.Resources["PhoneNumberStyle"] };
                PhoneNumberLabel.SetBinding(Label.TextProperty, "PhoneNumber");
                PhoneNumberLabel.SetValue(Grid.RowProperty, 1);
                PhoneNumberLabel.SetValue(Grid.ColumnProperty, 1);
                contentGrid.Children.Add(PhoneNumberLabel);

                grid.Children.Add(contentGrid);

                StackLayout separatorStackLayout = new StackLayout();
                separatorStackLayout.SetValue(Grid.RowProperty, 1);
                separatorStackLayout.SetValue(Grid.ColumnSpanProperty, 2);
                separatorStackLayout.SetValue(Grid.MarginProperty, new Thickness(0, 5, 0, 5));
                // A dynamic resource, so the separator colour follows later changes to the
                // "Gray-400" entry.
                separatorStackLayout.SetDynamicResource(StackLayout.BackgroundColorProperty, "Gray-400");
                separatorStackLayout.HeightRequest = 1;
                grid.Children.Add(separatorStackLayout);

                return grid;
            });

            #endregion
        }
    }
}
