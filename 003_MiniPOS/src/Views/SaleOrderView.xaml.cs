/*
 * Builds the sale-order page's item list rows and swipe actions in code and forwards user actions
 * to the SaleOrderViewModel held in BindingContext. Row and action templates are installed in the
 * constructor, and the list view is handed to the view model every time the page appears. Swipe
 * events keep the view model's ItemIndex in step with the swiped row. Going back with an
 * unfinished order broadcasts quantity and price totals through MessagingCenter, so that other
 * subscribers can refresh their summary.
 */
using System;
using System.Linq;
using DataModel;
using MiniPOS.Models;
using MiniPOS.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderView : ContentPage
    {
        /// <summary>
        /// A direct cast, so a BindingContext of any other type throws when first used, and a null
        /// one gives null and fails at the first member access.
        /// </summary>
        public SaleOrderViewModel Context => (SaleOrderViewModel) BindingContext;

        public SaleOrderView()
        {
            InitializeComponent();
            // The factory is passed rather than one view instance, so every row gets its own set
            // of labels.
            listView.ItemTemplate = new DataTemplate(CreateOrderItemView);
            listView.RightSwipeTemplate = CreateItemActionsTemplate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Assigned on each appearance rather than once in the constructor, so the view model
            // always holds this page's live list, even after the page has been shown again.
            Context.ProductInSaleOrderListView = listView;
        }

        protected override bool OnBackButtonPressed()
        {
            // The summary goes out before the default back handling runs, which may close the
            // page.
            SendMessage();
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void SendMessage()
        {
            // Once the order is completed no totals are sent. Otherwise, lines of quantity 2 at
            // price 10 and quantity 1 at price 5 give TotalQuantity 3 and TotalPrice 25. An empty
            // order sends 0 and 0.
            if (!App.IsOrderCompleted)
                MessagingCenter.Send(
                    new FooterSummary
                    {
                        TotalQuantity = Context.ProductInSaleOrders.Sum(x => x.Quantity),
                        TotalPrice = Context.ProductInSaleOrders.Sum(x => x.Quantity * x.Price)
                    },
                    AppSettings.Settings.SaleOrderItemsChanged);
        }

        private void OnPrintSwicthToggled(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // Holding -1 for the whole swipe means a swipe that never ends leaves no stale row
            // index for the edit or delete commands to use.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Records which row the finished swipe belongs to, so the view model knows the row its
            // action targets.
            Context.ItemIndex = e.ItemIndex;
        }

        private void OnMoneyChanged(object sender, ValueEventArgs e)
        {
            Context.RecalculateReturnMoney();
        }

        private void Handle_Focused(object sender, FocusEventArgs e)
        {
            // Runs on the main thread without being awaited, so focusing returns at once and the
            // discount view opens afterwards.
            Device.BeginInvokeOnMainThread(async () => { await Context.OpenDiscountView(); });
        }

        private void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Both a null value and an empty string clear the payment. Any other value is cast
            // directly and throws if it is not a PaymentViewModel.
            if (e.Value == null || (e.Value is string text && string.IsNullOrEmpty(text)))
                Context.SelectedPayment = null;
            else
                Context.SelectedPayment = (PaymentViewModel)e.Value;
        }

        #region Templates

        View CreateOrderItemView()
        {
            var grid = new Grid { RowSpacing = 0 };

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // A fixed half-unit second row holds only the separator line, and the first row takes
            // all the remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });

            // The five star weights add up to 1.0, so each is that column's share of the width. A
            // 400-unit row gives name 148, unit 60, price 80, quantity 32 and total 80.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.37, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = FindStyle("ListedItemLabelStyle")
            };
            // Each binding path is resolved against the order-line item that the list assigns to
            // the row.
            nameLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            grid.Children.Add(nameLabel);

            var unitLabel = new Label { Style = FindStyle("ListedItemLabelStyle") };
            unitLabel.SetBinding(Label.TextProperty, "UnitName");
            Grid.SetRow(unitLabel, 0);
            Grid.SetColumn(unitLabel, 1);
            grid.Children.Add(unitLabel);

            var priceLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
            priceLabel.SetBinding(Label.TextProperty, "PriceStr");
            Grid.SetRow(priceLabel, 0);
            Grid.SetColumn(priceLabel, 2);
            grid.Children.Add(priceLabel);

            var quantityLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            Grid.SetRow(quantityLabel, 0);
            Grid.SetColumn(quantityLabel, 3);
            grid.Children.Add(quantityLabel);

            var totalLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
            totalLabel.SetBinding(Label.TextProperty, "TotalPriceStr");
            Grid.SetRow(totalLabel, 0);
            Grid.SetColumn(totalLabel, 4);
            grid.Children.Add(totalLabel);

            var separator = new BoxView { HeightRequest = 0.5 };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
            Grid.SetRow(separator, 1);
            // Spans all five columns so the line crosses the full row width.
            Grid.SetColumnSpan(separator, 5);
            grid.Children.Add(separator);

            return grid;
        }

        /// <summary>
        /// Looks in the page's own resources first and falls back to the application's. It returns
        /// null when the key is missing or the value is not a Style, and the label then keeps its
        /// default look.
        /// </summary>
        Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            var appResources = Application.Current?.Resources;
            return appResources != null && appResources.TryGetValue(key, out value) ? value as Style : null;
        }

        #endregion

        // Edit and delete actions shown for an order line.
        private DataTemplate CreateItemActionsTemplate()
        {
            // The lambda runs once for each swiped row, so every row gets its own grids and tap
            // recognizers.
            return new DataTemplate(() =>
            {
                var actionsGrid = new Grid();
                // Two equal star columns split the swipe area in half, edit on the left and delete
                // on the right.
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var editGrid = new Grid
                {
                    BackgroundColor = Color.Green,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(editGrid, 0);

                var editTap = new TapGestureRecognizer();
                // Inside the template the BindingContext is the order line, so the command is
                // resolved through listView's BindingContext, which is the page's view model set
                // by the navigation service.
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UpdateItemCommand", source: listView));
                // The path "." hands the whole row item to the command as its parameter.
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The recognizer sits on the full-size coloured grid, so a tap anywhere in that
                // half fires the edit command, not only a tap on the icon.
                editGrid.GestureRecognizers.Add(editTap);

                var editIconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var editImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("edit_white.png")
                };
                Grid.SetRow(editImage, 0);
                Grid.SetColumn(editImage, 0);
                editIconGrid.Children.Add(editImage);
                editGrid.Children.Add(editIconGrid);
                actionsGrid.Children.Add(editGrid);

                var deleteGrid = new Grid
                {
                    BackgroundColor = Color.Red,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(deleteGrid, 1);

                var deleteTap = new TapGestureRecognizer();
                // Resolved through listView in the same way as the edit command, and it receives
                // the row item as its parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteItemInSaleOrderCommand", source: listView));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteGrid.GestureRecognizers.Add(deleteTap);

                var deleteIconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);
                deleteIconGrid.Children.Add(deleteImage);
                deleteGrid.Children.Add(deleteIconGrid);
                actionsGrid.Children.Add(deleteGrid);

                return actionsGrid;
            });
        }
    }
}
