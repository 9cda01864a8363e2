/*
 * Shows the line items of one purchase receipt in a list whose rows are built in code rather than
 * in XAML. Each row binds to an item's product name and code, purchase price, quantity and total
 * price. Styling comes from named resources, which are looked up first on the page and then on the
 * application. The bound view model is initialized each time the page appears, so it must be set
 * as BindingContext beforehand.
 */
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
            // Runs after InitializeComponent, because listView is created by the XAML load and is
            // null until then.
            listView.ItemTemplate = CreateItemTemplate();
        }

        /// <summary>
        /// Casts BindingContext directly, so the page's BindingContext must be a
        /// PurchaseReceiptDetailViewModel by the time OnAppearing runs.
        /// </summary>
        public PurchaseReceiptDetailViewModel Context{ get => (PurchaseReceiptDetailViewModel)BindingContext; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, including a return from another page, so the view model
            // reinitializes each time and receives no navigation parameter.
            await Context.InitializeAsync(null);
        }


        private DataTemplate CreateItemTemplate()
        {
            // The factory runs once for each cell the list creates, so the resource lookups below
            // are repeated for every cell.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(16, 0, 16, 0),
                    RowSpacing = 0
                };
                // The three star rows split the row height 35/30/35 after the fixed 1-unit
                // separator row is taken out.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.35, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.35, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                // Column 0 takes 70% of the width for name, code and price, and column 1 takes 30%
                // for the total.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

                var nameLabel = new Label
                {
                    FontFamily = (string)this.FindResource("NunitoBold"),
                    FontSize = (double)this.FindResource("MediumSize"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = (Color)this.FindResource("BlackTextColor"),
                    VerticalTextAlignment = TextAlignment.End
                };
                nameLabel.SetBinding(Label.TextProperty, "Product.Name");
                grid.Children.Add(nameLabel, 0, 0);

                var codeLabel = new Label
                {
                    FontFamily = (string)this.FindResource("NunitoBold"),
                    FontSize = (double)this.FindResource("MidMediumSize")
                };
                codeLabel.SetBinding(Label.TextProperty, "Product.Code");
                grid.Children.Add(codeLabel, 0, 1);

                var priceLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var priceLabel = new Label
                {
                    FontFamily = (string)this.FindResource("NunitoRegular"),
                    FontSize = (double)this.FindResource("MidMediumSize"),
                    VerticalTextAlignment = TextAlignment.Start
                };
                priceLabel.SetBinding(Label.TextProperty, "PurchasePriceStr");
                priceLayout.Children.Add(priceLabel);

                var quantityLabel = new Label
                {
                    FontFamily = (string)this.FindResource("NunitoBold"),
                    FontSize = (double)this.FindResource("MidMediumSize"),
                    TextColor = (Color)this.FindResource("GreenColor"),
                    VerticalTextAlignment = TextAlignment.Start
                };
                // Prefixes the quantity with "x", so a PurchaseQuantity of 3 is shown as "x3"
                // right after the price.
                quantityLabel.SetBinding(Label.TextProperty, new Binding("PurchaseQuantity", stringFormat: "x{0}"));
                priceLayout.Children.Add(quantityLabel);

                grid.Children.Add(priceLayout, 0, 2);

                var totalLabel = new Label
                {
                    FontFamily = (string)this.FindResource("NunitoRegular"),
                    FontSize = (double)this.FindResource("MediumSize"),
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = (Color)this.FindResource("BlackTextColor"),
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End
                };
                totalLabel.SetBinding(Label.TextProperty, "TotalPriceStr");
                // Sits in row 0 of the right column and is aligned to the bottom-right, so it
                // lines up with the bottom of the product name.
                grid.Children.Add(totalLabel, 1, 0);

                var separator = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#E4E4E4"),
                    HeightRequest = 1
                };
                Grid.SetRow(separator, 3);
                // Spans both columns so the divider runs under the whole row.
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                return grid;
            });
        }

        /// <summary>
        /// Page resources take precedence over application resources with the same key. A null
        /// result breaks the (double) and (Color) casts at the call sites, so those keys must be
        /// defined somewhere.
        /// </summary>
        private object FindResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
