using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderView : ContentPage
    {
        /// <summary>
        /// Builds the row template for one purchase item: five columns in the top row, with a thin
        /// divider line in a second row that spans all of them.
        /// </summary>
        private DataTemplate CreatePurchaseItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Row spacing is zero so that the divider sits directly under the content row.
                var grid = new Grid { RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
                // The star weights 0.37, 0.15, 0.2, 0.08 and 0.2 add up to 1.0, so each one is
                // that column's share of the row width, for example 37% for the name.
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
                // A dynamic resource is used here so the divider picks up later changes to the
                // "Gray-400" color.
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
                Grid.SetRow(divider, 1);
                Grid.SetColumnSpan(divider, 5);
                grid.Children.Add(divider);

                return grid;
            });
        }

        /// <summary>
        /// Looks up the key in the page resources first and then in the application resources,
        /// returning null if neither has it.
        /// </summary>
        private Style FindStyle(string key)
        {
            // A value found under the key that is not a Style also comes back as null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
