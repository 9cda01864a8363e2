/*
 * Builds the daily sales report page, whose three list views get row templates made in code: one
 * for tax lines, one for sold items and one for payments. Each template is a factory that creates
 * a fresh grid of labels bound by property path to the row's item. Label styles all come from the
 * "ListedItemLabelStyle" key, but each template finds it differently. Tax rows read the
 * application dictionary directly. Item rows look in page resources, then application resources.
 * Payment rows look in the row grid, then the page passed in as a parent, then the application.
 */
using MiniPOS.Resources;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Reports;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailySaleReportView : ContentPage
    {
        public DailySaleReportView()
        {
            // Must run first, because it creates the named list views that the next lines give
            // templates to; before it runs, those fields are null.
            InitializeComponent();
            listViewTax.ItemTemplate = new DataTemplate(LoadDataTemplate);
            listView.ItemTemplate = CreateSaleItemTemplate();
            // The template object holds this page in parentValues, so its resource lookup can fall
            // back to page resources; its LoadDataTemplate method is passed as the row factory.
            listViewPayment.ItemTemplate = new DataTemplate(new PaymentRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }

		/// <summary>
		/// Null when the binding context is not a DailySaleReportViewModel, including before any
		/// context is set.
		/// </summary>
		public DailySaleReportViewModel ViewModel=>BindingContext as DailySaleReportViewModel;




        // Create the content of the tax details template.

        private Grid LoadDataTemplate()
        {
            Grid grid = new Grid();
            // Row labels bind to paths on the row's tax item, which the grid takes from its row.
            // Star widths are relative to their sum of 0.9, so the 0.15 columns each get about
            // 16.7% of the row and the 0.20 columns about 22.2%.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.20, GridUnitType.Star) });

            // Each style here is read straight from the application dictionary by indexer, so the
            // key must exist there; page resources are not consulted, unlike the other two
            // templates.
            Label labelTaxName = new Label()
            {
                Style = (Style)Application.Current.Resources["ListedItemLabelStyle"],
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            labelTaxName.SetBinding(Label.TextProperty, new Binding("TaxName"));
            labelTaxName.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
            
            grid.Children.Add(labelTaxName, 0, 0);

            Label label = new Label()
            {
                Style = (Style)Application.Current.Resources["ListedItemLabelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            // The n2 format gives two decimals with group separators, so 1234.5 shows as 1,234.50
            // in an en-US culture.
            label.SetBinding(Label.TextProperty, new Binding("TaxRate") { StringFormat = "{0:n2}" });
            label.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add(label, 1, 0);

            Label labelTaxBase = new Label()
            {
                Style = (Style)Application.Current.Resources["ListedItemLabelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            labelTaxBase.SetBinding(Label.TextProperty, new Binding("TaxBase") { StringFormat = "{0:n2}" });
            labelTaxBase.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add(labelTaxBase, 2, 0);

            Label labelTaxAmount = new Label()
            {
                Style = (Style)Application.Current.Resources["ListedItemLabelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            labelTaxAmount.SetBinding(Label.TextProperty, new Binding("TaxAmount") { StringFormat = "{0:n2}" });
            labelTaxAmount.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add(labelTaxAmount, 3, 0);

            Label labelTaxTotal = new Label()
            {
                Style = (Style)Application.Current.Resources["ListedItemLabelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            labelTaxTotal.SetBinding(Label.TextProperty, new Binding("TaxTotal") { StringFormat = "{0:n2}" });
            labelTaxTotal.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
            // Every label sits in row 0, so the grid has a single implicit row, with the total in
            // the last of the five columns.
            grid.Children.Add(labelTaxTotal, 4, 0);

            return grid;
        }


        private DataTemplate CreateSaleItemTemplate()
        {
            // The lambda runs each time the list needs content for a row, so every row gets its
            // own grid and labels rather than sharing one.
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid();
                // These weights sum to 1.0, so the columns take 50%, 15% and 35% of the row width.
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
                // A quantity of 3 shows as "(3)", 1.5 as "(1.5)".
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "({0:0.###})"));
                quantityLabel.VerticalOptions = LayoutOptions.Center;
                itemGrid.Children.Add(quantityLabel);

                var totalPriceLabel = new Label();
                Grid.SetColumn(totalPriceLabel, 2);
                totalPriceLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                totalPriceLabel.Style = FindStyle("ListedItemLabelStyle");
                // The total binds to a string that is already formatted, so no StringFormat is
                // applied, unlike the tax figures.
                totalPriceLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceStr"));
                totalPriceLabel.VerticalOptions = LayoutOptions.Center;
                itemGrid.Children.Add(totalPriceLabel);

                return itemGrid;
            });
        }

        /// <summary>
        /// Searches the page's own resources before the application's. It returns null when neither
        /// has the key, and also when the value found is not a Style, because the as cast yields
        /// null. A page entry under the key hides an application entry even when the page value is
        /// not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return pageValue as Style;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }
            return null;
        }
    }
}
namespace MiniPOS.Views.Reports {
public partial class DailySaleReportView {
/// <summary>
/// Row factory for the payment list, carrying the extra objects whose resources are searched
/// between the row grid and the application.
/// </summary>
private sealed class PaymentRowTemplate {
internal object[] parentValues;
internal object LoadDataTemplate()
{
var grid = new global::Xamarin.Forms.Grid
{
ColumnDefinitions =
{
new global::Xamarin.Forms.ColumnDefinition {
Width = new GridLength(0.5, GridUnitType.Star)
}
,
new global::Xamarin.Forms.ColumnDefinition {
Width = new GridLength(0.15, GridUnitType.Star)
}
,
new global::Xamarin.Forms.ColumnDefinition {
Width = new GridLength(0.35, GridUnitType.Star)
}
}
}
;
// Gives each row grid its own name scope, so names registered inside one row stay separate from
// other rows and from the page.
global::Xamarin.Forms.Internals.NameScope.SetNameScope (grid, new global::Xamarin.Forms.Internals.NameScope ());
// The row's data context is its payment item, so PaymentName and AmountStr bind against it.

var paymentNameLabel = new global::Xamarin.Forms.Label {
HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand,
};
// Column 1 stays empty, so its 15% share spaces the name from the amount and keeps the same layout
// as the sold-item rows.
global::Xamarin.Forms.Grid.SetColumn (paymentNameLabel, 0);
// The explicit cast lets a null result through, but throws if the value found under the key is not
// a Style.
paymentNameLabel.Style = (global::Xamarin.Forms.Style)FindResource ("ListedItemLabelStyle", grid);
paymentNameLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding { Path = "PaymentName" });
grid.Children.Add (paymentNameLabel);

var amountLabel = new global::Xamarin.Forms.Label {
HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
};
global::Xamarin.Forms.Grid.SetColumn (amountLabel, 2);
amountLabel.Style = (global::Xamarin.Forms.Style)FindResource ("ListedItemLabelStyle", grid);
amountLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding { Path = "AmountStr" });
grid.Children.Add (amountLabel);

return grid;
}

/// <summary>
/// Returns the first match while walking outward: the container's own resources, then each parent
/// in array order, then the application, or null when none has the key. Parents that are not visual
/// elements are skipped. The loop needs parentValues to be set, as the page constructor does with
/// an array holding the page.
/// </summary>
private object FindResource (string key, global::Xamarin.Forms.VisualElement container)
{
if (container.Resources != null && container.Resources.TryGetValue (key, out var containerValue))
return containerValue;
foreach (var parent in parentValues)
{
if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
return value;
}
var application = global::Xamarin.Forms.Application.Current;
if (application?.Resources != null && application.Resources.TryGetValue (key, out var applicationValue))
return applicationValue;
return null;
}
}
}
}
