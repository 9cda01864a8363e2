/*
 * Shows the line items of a sale receipt on a Xamarin.Forms page. The constructor loads the XAML
 * and gives listView a row template built in code. Each time the page appears, it asks the bound
 * view model to initialize itself. LoadDataTemplate builds each row as a grid bound to the product
 * name and code, the price with quantity, and the line total. GetResource supplies fonts, sizes
 * and colors from page resources first and application resources second.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReceiptDetailView : ContentPage
    {
        public SaleReceiptDetailView()
        {
            InitializeComponent();
            // listView is only usable after InitializeComponent, so the template is set here.
            // DataTemplate calls LoadDataTemplate for each row it creates, so no controls are
            // shared between rows.
            listView.ItemTemplate = new DataTemplate(LoadDataTemplate);
        }

        /// <summary>
        /// This is a direct cast, so a BindingContext of another type throws InvalidCastException,
        /// and a null one makes OnAppearing fail on the call.
        /// </summary>
        public ViewModels.Reports.SaleReceiptDetailViewModel Context =>
            (ViewModels.Reports.SaleReceiptDetailViewModel)this.BindingContext;

        /// <summary>
        /// This runs on every appearance, so returning to the page initializes the view model
        /// again. Because it is async void, the caller cannot await it or observe its exceptions.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // ConfigureAwait(true) resumes on the UI context, and the view model receives null as
            // its argument.
            await this.Context.InitializeAsync(null).ConfigureAwait(true);
        }

        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(16d, 0d, 16d, 0d),
                RowSpacing = 0d
            };
            // Rows 0 to 2 share the height as name 35%, code 30% and price 35%. Row 3 is a fixed
            // 1-unit line for the separator.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.35, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.35, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Absolute) });
            // The left column (70%) holds the name, code and price; the right column (30%) holds
            // the total.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            var nameLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoBold"),
                FontSize = (double)GetResource("MediumSize"),
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)GetResource("BlackTextColor"),
                VerticalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, "Product.Name");
            grid.Children.Add(nameLabel);

            var codeLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoBold"),
                FontSize = (double)GetResource("MidMediumSize")
            };
            Grid.SetRow(codeLabel, 1);
            Grid.SetColumn(codeLabel, 0);
            codeLabel.SetBinding(Label.TextProperty, "Product.Code");
            grid.Children.Add(codeLabel);

            var priceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(priceLayout, 2);
            Grid.SetColumn(priceLayout, 0);

            var priceLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoRegular"),
                FontSize = (double)GetResource("MidMediumSize"),
                VerticalTextAlignment = TextAlignment.Start
            };
            priceLabel.SetBinding(Label.TextProperty, "PriceStr");
            priceLayout.Children.Add(priceLabel);

            var quantityLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoBold"),
                FontSize = (double)GetResource("MidMediumSize"),
                TextColor = (Color)GetResource("GreenColor"),
                VerticalTextAlignment = TextAlignment.Start
            };
            // A quantity of 3 is shown as "x3" next to the price.
            quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "x{0}");
            priceLayout.Children.Add(quantityLabel);

            grid.Children.Add(priceLayout);

            var totalLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoRegular"),
                FontSize = (double)GetResource("MediumSize"),
                HorizontalOptions = LayoutOptions.End,
                TextColor = (Color)GetResource("BlackTextColor"),
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End
            };
            // The total sits in the top-right cell, pushed to the bottom edge so it lines up with
            // the name's baseline.
            Grid.SetRow(totalLabel, 0);
            Grid.SetColumn(totalLabel, 1);
            totalLabel.SetBinding(Label.TextProperty, "TotalPriceStr");
            grid.Children.Add(totalLabel);

            // The separator is a light, fully opaque grey and spans both columns of the last row.
            var separator = new StackLayout
            {
                BackgroundColor = new Color(0.8941176533699036, 0.8941176533699036, 0.8941176533699036, 1d),
                HeightRequest = 1d
            };
            Grid.SetRow(separator, 3);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }

        private object GetResource(string key)
        {
            // Page-level resources override application ones with the same key. The callers' casts
            // throw if a resource has a different type.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application dictionary's indexer throws if the key is missing here too.
            return Application.Current.Resources[key];
        }
    }
}
