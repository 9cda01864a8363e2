/*
 * Code-behind for a purchase order page that lists the order's products in a Syncfusion list whose
 * row and right-swipe templates are built in code. Each row shows name, unit, price, quantity and
 * total, and a right swipe reveals edit and delete areas whose taps run commands found through the
 * list's BindingContext. The page hands the list to the view model on appearing, tracks the swiped
 * row index through swipe events, and closes an open swipe when a messaging-center message
 * arrives. On back, unless the order is completed, it broadcasts the order's total quantity and
 * price.
 */
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.AppSettings;
using Xamarin.Forms;
using MiniPOS.Models;
using MiniPOS.ViewModels;

using FFImageLoading.Forms;

using FFImageLoading;
using DataModel;

using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderView : ContentPage
    {
        /// <summary>
        /// The getter reads the current completion source each time, so replacing
        /// PageClosedTaskCompletionSource through its public setter changes which task callers
        /// await; the task finishes only once a result is set on that source.
        /// </summary>
        public Task<ProductInPurchaseOrder> PageClosedTask { get { return PageClosedTaskCompletionSource.Task; } }
        public TaskCompletionSource<ProductInPurchaseOrder> PageClosedTaskCompletionSource { get; set; }

        public PurchaseOrderView()
        {
            InitializeComponent();
            // Runs after InitializeComponent because productInPurchaseOrderList only exists once
            // the XAML is loaded; this template replaces any item template set in XAML.
            productInPurchaseOrderList.ItemTemplate = CreatePurchaseItemTemplate();
            // The template object gets the page as root so it can look up the list by name when
            // each swipe view is built.
            productInPurchaseOrderList.RightSwipeTemplate = new DataTemplate(new ItemActionsTemplate { root = this }.LoadDataTemplate);
            PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInPurchaseOrder>();
            // Any publisher sending this message name with a string sender closes the open swipe;
            // the reset is posted to the main thread because the message may arrive on another
            // thread.
            MessagingCenter.Subscribe<string>(this, "PopupUpdateItemInPurchaseOrderViewModel", (args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    productInPurchaseOrderList.ResetSwipe();
                });
            });
        }

        /// <summary>
        /// Casts on every access, so it is null when BindingContext is unset and throws
        /// InvalidCastException when it holds another type.
        /// </summary>
        public PurchaseOrderViewModel Context => (PurchaseOrderViewModel)BindingContext;

        protected override bool OnBackButtonPressed()
        {
            // The summary goes out before the base handler runs, so listeners see the totals
            // before the page is popped.
            SendMessage();
            return base.OnBackButtonPressed();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reassigned on every appearance, so the view model always holds this page's list.
            Context.ProductInPurchaseOrderListView = productInPurchaseOrderList;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void SendMessage()
        {
            // Once the order is completed, no summary is sent.
            if (!App.IsOrderCompleted)
            {
                // Example: items with quantity 2 at price 10 and quantity 1 at price 5 give
                // TotalQuantity 3 and TotalPrice 25; an empty list gives 0 for both.
                MessagingCenter.Send<FooterSummary>(new FooterSummary
                {
                    TotalQuantity = (float)Context.ProductInPurchaseOrders.Sum(x => x.PurchaseQuantity),
                    TotalPrice = Context.ProductInPurchaseOrders.Sum(x => x.PurchaseQuantity * x.PurchasePrice)

                }, Settings.PurchaseOrderItemsChanged);
            }
        }

        private void OnPrintSwicthToggled(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void ListView_OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void ListView_OnItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // While a swipe is in progress the view model holds -1, meaning no swiped row.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Stores the swiped row's index so later edit or delete handling in the view model can
            // tell which row was acted on.
            Context.ItemIndex = e.ItemIndex;
        }

        private void OnMoneyChanged(object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
        {
            Context.RecalculateReturnMoney();
        }

        /// <summary>
        /// Being async void, an exception from OpenDiscountView is raised on the UI context rather
        /// than returned to the caller.
        /// </summary>
        private async void Handle_Focused(object sender, FocusEventArgs e)
        {
            await Context.OpenDiscountView();
        }

        private DataTemplate CreatePurchaseItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Row 0 holds the item's fields; row 1 is a thin divider line.
                var grid = new Grid { RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
                // The star weights 0.37, 0.15, 0.2, 0.08 and 0.2 add up to 1, so each is that
                // share of the width; on a 360-wide row the name gets about 133 and the quantity
                // about 29.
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
                // Bindings resolve against each row's own item, not the view model.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var unitLabel = new Label { Style = FindStyle("ListedItemLabelStyle") };
                unitLabel.SetBinding(Label.TextProperty, new Binding("UnitName"));
                Grid.SetRow(unitLabel, 0);
                Grid.SetColumn(unitLabel, 1);
                grid.Children.Add(unitLabel);

                var priceLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
                priceLabel.SetBinding(Label.TextProperty, new Binding("PurchasePriceStr"));
                Grid.SetRow(priceLabel, 0);
                Grid.SetColumn(priceLabel, 2);
                grid.Children.Add(priceLabel);

                var quantityLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
                quantityLabel.SetBinding(Label.TextProperty, new Binding("PurchaseQuantity"));
                Grid.SetRow(quantityLabel, 0);
                Grid.SetColumn(quantityLabel, 3);
                grid.Children.Add(quantityLabel);

                var totalLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
                totalLabel.SetBinding(Label.TextProperty, new Binding("PurchaseTotalPriceStr"));
                Grid.SetRow(totalLabel, 0);
                Grid.SetColumn(totalLabel, 4);
                grid.Children.Add(totalLabel);

                var divider = new BoxView { HeightRequest = 0.5 };
                // A dynamic resource, so the divider color follows any later change to the
                // "Gray-400" resource.
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
                Grid.SetRow(divider, 1);
                // Spans all five columns so the divider runs the full row width.
                Grid.SetColumnSpan(divider, 5);
                grid.Children.Add(divider);

                return grid;
            });
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's; returns null when the key
        /// is missing or the value is not a Style, which leaves the label's default styling.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }

        /// <summary>
        /// Builds the swipe view shown behind a row: edit on the left half, delete on the right.
        /// </summary>
        private sealed class ItemActionsTemplate
        {
            internal PurchaseOrderView root;

            internal object LoadDataTemplate()
            {
                Grid itemGrid = new Grid();
                // Two equal star columns, so each action area takes half the swipe width.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // Used as the binding source so the commands come from the list's BindingContext
                // instead of the row's item, which has no such commands.
                object purchaseOrderList = root.FindByName("productInPurchaseOrderList");

                Grid editArea = new Grid();
                editArea.SetValue(Grid.ColumnProperty, 0);
                editArea.BackgroundColor = Color.LimeGreen;
                editArea.HorizontalOptions = LayoutOptions.Fill;
                editArea.VerticalOptions = LayoutOptions.Fill;

                TapGestureRecognizer editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UpdateItemCommand", source: purchaseOrderList));
                // "." passes the row's own item as the command parameter, so the command knows
                // which item to edit.
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                editArea.GestureRecognizers.Add(editTap);

                Grid editIconGrid = new Grid();
                editIconGrid.HorizontalOptions = LayoutOptions.Center;
                editIconGrid.VerticalOptions = LayoutOptions.Center;

                Image editImage = new Image();
                editImage.SetValue(Grid.RowProperty, 0);
                editImage.SetValue(Grid.ColumnProperty, 0);
                editImage.BackgroundColor = Color.Transparent;
                editImage.HeightRequest = 28.0;
                editImage.Source = ImageSource.FromFile("edit_white.png");
                editImage.WidthRequest = 28.0;
                editIconGrid.Children.Add(editImage);
                editArea.Children.Add(editIconGrid);
                itemGrid.Children.Add(editArea);

                Grid deleteArea = new Grid();
                deleteArea.SetValue(Grid.ColumnProperty, 1);
                deleteArea.BackgroundColor = Color.Red;
                deleteArea.HorizontalOptions = LayoutOptions.Fill;
                deleteArea.VerticalOptions = LayoutOptions.Fill;

                TapGestureRecognizer deleteTap = new TapGestureRecognizer();
                // Same pattern as edit: the command comes from the list's BindingContext and the
                // parameter is the swiped row's item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteItemInPurchaseOrderCommand", source: purchaseOrderList));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteArea.GestureRecognizers.Add(deleteTap);

                Grid deleteIconGrid = new Grid();
                deleteIconGrid.HorizontalOptions = LayoutOptions.Center;
                deleteIconGrid.VerticalOptions = LayoutOptions.Center;

                Image deleteImage = new Image();
                deleteImage.SetValue(Grid.RowProperty, 0);
                deleteImage.SetValue(Grid.ColumnProperty, 0);
                deleteImage.BackgroundColor = Color.Transparent;
                deleteImage.HeightRequest = 28.0;
                deleteImage.Source = ImageSource.FromFile("Delete.png");
                deleteImage.WidthRequest = 28.0;
                deleteIconGrid.Children.Add(deleteImage);
                deleteArea.Children.Add(deleteIconGrid);
                itemGrid.Children.Add(deleteArea);

                return itemGrid;
            }
        }
    }
}
