using MiniPOS.Analytics;
using MiniPOS.Analytics.Base;
using MiniPOS.Api;
using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using MiniPOS.ViewModels;
using MiniPOS.Views.Base;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryView : ContentPage
    {
        #region [ TEMPLATES ]

        private View LoadInventoryItemTemplate()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The second row is 0.5 units tall and holds only the separator. Row 0 takes all the
            // height that is left.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
            // The columns split 65/35, so on a 400-unit-wide row the name gets 260 units and the
            // picker gets 140.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

            var productStack = new StackLayout
            {
                Margin = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(productStack, 0);
            Grid.SetColumn(productStack, 0);

            var productNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = FindStyle("ProductNameLabelStyle")
            };
            productNameLabel.SetBinding(Label.TextProperty, "ProductName");
            productStack.Children.Add(productNameLabel);

            var unitStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var unitCaptionLabel = new Label
            {
                Style = FindStyle("ProductUnitLabelStyle"),
                Text = AppResources.Unit
            };
            unitStack.Children.Add(unitCaptionLabel);

            var unitNameLabel = new Label
            {
                Style = FindStyle("ProductUnitLabelStyle")
            };
            unitNameLabel.SetBinding(Label.TextProperty, "UnitName");
            unitStack.Children.Add(unitNameLabel);

            productStack.Children.Add(unitStack);
            grid.Children.Add(productStack);

            var quantityUpDown = new NumericUpDown
            {
                Margin = new Thickness(0, 5, 5, 5),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(quantityUpDown, 0);
            Grid.SetColumn(quantityUpDown, 1);
            // Maximum is set before Minimum, so the control never holds a range where the minimum
            // is above the maximum. Both values are doubles because the properties are typed as
            // double, and an int would not match them.
            quantityUpDown.SetValue(NumericUpDown.MaximumProperty, 100d);
            quantityUpDown.SetValue(NumericUpDown.MinimumProperty, 1d);
            // The binding is added after the limits are set, so a bound TempQuantity is checked
            // against the 1–100 range from the start.
            quantityUpDown.SetBinding(NumericUpDown.ValueProperty, "TempQuantity");
            grid.Children.Add(quantityUpDown);

            var separator = new BoxView
            {
                HeightRequest = 0.5
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            // A dynamic resource lets the separator color follow any later change to "Gray-400"
            // without rebuilding the row.
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
            grid.Children.Add(separator);

            return grid;
        }

        private Style FindStyle(string key)
        {
            // Page resources are checked before application resources, so a page-level style
            // overrides the app-wide one. A missing key, or a value that is not a Style, gives
            // null, and the label then uses its default look.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }

        #endregion
    }
}
