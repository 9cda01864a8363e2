using Xamarin.Forms;

namespace MiniPOS.Views.Reports
{
    public partial class DailySaleReportView : ContentPage
    {
        private DataTemplate CreateSaleItemTemplate()
        {
            // The factory runs once per realised row, so each row gets its own grid and labels.
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid();
                itemGrid.BindingContext = this.FindByName("listView");
                // Star widths are relative: 0.5, 0.15 and 0.35 sum to 1, so a 300-wide row splits
                // into 150, 45 and 105.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

                var productNameLabel = new Label();
                Grid.SetColumn(productNameLabel, 0);
                productNameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                productNameLabel.Style = FindStyle("ListedItemLabelStyle");
                productNameLabel.SetBinding(Label.TextProperty, new Binding("ProductName"));
                productNameLabel.VerticalOptions = LayoutOptions.Center;
                itemGrid.Children.Add(productNameLabel);

                var quantityLabel = new Label();
                Grid.SetColumn(quantityLabel, 1);
                quantityLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                quantityLabel.Style = FindStyle("ListedItemLabelStyle");
                // The "D" format needs an integer Quantity; a quantity of 3 shows as "(3)".
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "({0:D})"));
                quantityLabel.VerticalOptions = LayoutOptions.Center;
                itemGrid.Children.Add(quantityLabel);

                var totalPriceLabel = new Label();
                Grid.SetColumn(totalPriceLabel, 2);
                totalPriceLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                totalPriceLabel.Style = FindStyle("ListedItemLabelStyle");
                totalPriceLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceStr"));
                totalPriceLabel.VerticalOptions = LayoutOptions.Center;
                itemGrid.Children.Add(totalPriceLabel);

                return itemGrid;
            });
        }

        /// <summary>
        /// Page resources take precedence over application resources; null is returned when neither
        /// defines the key.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                // A page entry that is not a Style yields null here; the application resources are
                // not checked.
                return pageValue as Style;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }
            // A null Style leaves the label with its default appearance.
            return null;
        }
    }
}
