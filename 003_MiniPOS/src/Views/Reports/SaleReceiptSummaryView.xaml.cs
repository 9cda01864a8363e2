/*
 * Shows a list of orders on a receipt summary page, with the rows built in code rather than XAML.
 * The nested template class builds each row as a grid bound to order properties and sets its
 * background colour through two triggers on Jikr. Selecting a row or tapping the button hands off
 * to the view model taken from BindingContext. Resources are looked up on this page first and then
 * on the application. The constructor must run InitializeComponent before it assigns the template.
 */
using MiniPOS.Entity;
using MiniPOS.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReceiptSummaryView : ContentPage
    {
        public SaleReceiptSummaryView()
        {
            InitializeComponent();
            // listView exists only after InitializeComponent, so this line must come after it. The
            // page is the only parentValues entry, so its resources win over the application's.
            // Passing LoadDataTemplate as the factory gives every cell its own new grid.
            listView.ItemTemplate = new DataTemplate(new ReceiptRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }
        public SaleReceiptSummaryViewModel Context
        {
            get
            {
                // This is a direct cast, so a BindingContext of another type throws
                // InvalidCastException. An unset BindingContext yields null, and both handlers
                // then fail when they call Context.
                return (SaleReceiptSummaryViewModel)BindingContext;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }




        /// <summary>
        /// Clearing SelectedItem raises ItemSelected again with a null item, and the null check
        /// below turns that second call into a no-op. Clearing it also lets the same row be tapped
        /// again.
        /// </summary>
        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            // Selected items that are not an Order become null here and are ignored.
            var item = e.SelectedItem as Order;
            if (item != null)
            {
                await Context.GotoSaleReceiptDetail(item);
            }
        }

        /// <summary>
        /// Delegates straight to the view model without any checks of its own.
        /// </summary>
        private async void Button_Clicked(object sender, System.EventArgs e)
        {
            await Context.OpenOrdersToday();
        }

        private sealed class ReceiptRowTemplate
        {
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // The grid has two columns splitting the width 60/40 and three rows sized to their
                // content. The left column holds the order number, customer name and date. The
                // right column holds the total in the top row and Jikr in the bottom row.
                var grid = new Grid
                {
                    Padding = new Thickness(16, 5, 16, 5),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

                // Both triggers bind Jikr through the same converter, one matching "True" and the
                // other "False". One converter result gives WhiteSmoke and the other gives
                // LightOrangeColor. If neither value matches, the grid keeps its default
                // background.
                var noJikrTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("Jikr", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")),
                    Value = "True"
                };
                noJikrTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.WhiteSmoke });
                grid.Triggers.Add(noJikrTrigger);

                var jikrTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("Jikr", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")),
                    Value = "False"
                };
                jikrTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("LightOrangeColor") });
                grid.Triggers.Add(jikrTrigger);

                var orderNumberLabel = new Label
                {
                    FontFamily = (string)FindResource("NunitoBold"),
                    FontSize = (double)FindResource("MediumSize")
                };
                Grid.SetRow(orderNumberLabel, 0);
                Grid.SetColumn(orderNumberLabel, 0);
                orderNumberLabel.SetBinding(Label.TextProperty, new Binding("OrderNumber"));
                // Only the order number's colour depends on Jikr, through a separate converter;
                // the other labels use fixed colours.
                orderNumberLabel.SetBinding(Label.TextColorProperty, new Binding("Jikr", converter: (IValueConverter)FindResource("JikrToColorConverter")));
                grid.Children.Add(orderNumberLabel);

                var customerLabel = new Label
                {
                    FontFamily = (string)FindResource("NunitoRegular"),
                    FontSize = (double)FindResource("MediumSize"),
                    TextColor = (Color)FindResource("BlackTextColor")
                };
                Grid.SetRow(customerLabel, 1);
                Grid.SetColumn(customerLabel, 0);
                // The path runs through Customer, so an order without a customer just shows empty
                // text.
                customerLabel.SetBinding(Label.TextProperty, new Binding("Customer.Name"));
                grid.Children.Add(customerLabel);

                var orderDateLabel = new Label
                {
                    FontFamily = (string)FindResource("NunitoRegular"),
                    FontSize = (double)FindResource("MediumSize"),
                    TextColor = (Color)FindResource("BlackTextColor")
                };
                Grid.SetRow(orderDateLabel, 2);
                Grid.SetColumn(orderDateLabel, 0);
                orderDateLabel.SetBinding(Label.TextProperty, new Binding("OrderDateValue"));
                grid.Children.Add(orderDateLabel);

                var totalPriceLabel = new Label
                {
                    FontFamily = (string)FindResource("NunitoBold"),
                    FontSize = (double)FindResource("MediumSize"),
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = (Color)FindResource("GreenColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(totalPriceLabel, 0);
                Grid.SetColumn(totalPriceLabel, 1);
                totalPriceLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceStr"));
                grid.Children.Add(totalPriceLabel);

                var jikrLabel = new Label
                {
                    FontFamily = (string)FindResource("NunitoRegular"),
                    FontSize = (double)FindResource("MediumSize"),
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = (Color)FindResource("BlackTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(jikrLabel, 2);
                Grid.SetColumn(jikrLabel, 1);
                jikrLabel.SetBinding(Label.TextProperty, new Binding("Jikr"));
                grid.Children.Add(jikrLabel);

                // Wrapped in a ViewCell because a ListView item template has to produce a Cell.
                return new ViewCell { View = grid };
            }

            /// <summary>
            /// Returns the value from the first VisualElement in parentValues whose Resources
            /// contain the key. Otherwise it uses the application dictionary, whose indexer throws
            /// KeyNotFoundException if the key is missing. The casts at the call sites throw if a
            /// resource has a different type, for example a MediumSize that is not a double.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
