using MiniPOS.Managers;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Reports;
using Syncfusion.ListView.XForms;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DailySaleReportView : ContentPage
	{
		public DailySaleReportView ()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Yields null when the page's binding context is not a DailySaleReportViewModel, so
		/// callers must check for null.
		/// </summary>
		public DailySaleReportViewModel ViewModel=>BindingContext as DailySaleReportViewModel;




        // Create the content of the tax details template.

        private Grid LoadDataTemplate()
        {
            Grid grid = new Grid();
            // Row labels bind to paths on this context, so each path must exist on whatever object
            // this grid ends up bound to.
            grid.BindingContext = listViewTax;
            // Star widths are relative to their sum of 0.9, so the 0.15 columns each get about
            // 16.7% of the row and the 0.20 columns about 22.2%.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.20, GridUnitType.Star) });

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
            // "n2" uses the current culture and adds group separators, so 1234.5 shows as
            // "1,234.50" in en-US.
            label.SetBinding(Label.TextProperty, new Binding("TaxRate") { StringFormat = "{0:n2}" });
            label.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
            // Column indices follow the order of the column definitions above; the numeric columns
            // are right-aligned.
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
            grid.Children.Add(labelTaxTotal, 4, 0);

            return grid;
        }





    }
}
