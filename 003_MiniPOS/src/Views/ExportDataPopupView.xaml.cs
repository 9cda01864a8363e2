/*
 * Popup page where the user picks which data sets to export. Each time the page appears, all five
 * checkboxes are checked again. Each checkbox's state-change handler copies its state into a
 * matching AllowExport flag on the view model and moves NumberOfSheets up or down by one. The view
 * model is reached only through Context, so BindingContext must hold an ExportDataPopupViewModel
 * before any handler runs.
 */
using MiniPOS.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportDataPopupView : PopupPage
    {
        public ExportDataPopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if BindingContext is another type; if it is null, Context is null and
        /// the handlers fail on first use.
        /// </summary>
        public ExportDataPopupViewModel Context => (ExportDataPopupViewModel)BindingContext;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resets the selection to all five on every appearance, so choices from an earlier
            // opening are not kept.
            ProductCheckbox.IsChecked = true;
            CategoryCheckbox.IsChecked = true;
            UnitCheckbox.IsChecked = true;
            CustomerCheckbox.IsChecked = true;
            SupplierCheckbox.IsChecked = true;
        }

        private void OnProductCheckbox_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // Each handler changes NumberOfSheets by exactly one, so it follows the checked boxes
            // relative to its starting value: from 5, unchecking Unit and then Customer leaves 3.
            if(e.IsChecked == true)
            {
                Context.NumberOfSheets += 1;
                Context.AllowExportProducts = true;
            }
            else
            {
                Context.NumberOfSheets -= 1;
                Context.AllowExportProducts = false;
            }
        }

        private void OnCategoryCheckbox_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Context.NumberOfSheets += 1;
                Context.AllowExportCategories = true;
            }
            else
            {
                Context.NumberOfSheets -= 1;
                Context.AllowExportCategories = false;
            }
        }

        private void OnUnitCheckbox_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Context.NumberOfSheets += 1;
                Context.AllowExportUnits = true;
            }
            else
            {
                Context.NumberOfSheets -= 1;
                Context.AllowExportUnits = false;
            }
        }

        private void OnCustomerCheckbox_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Context.NumberOfSheets += 1;
                Context.AllowExportCustomers = true;
            }
            else
            {
                Context.NumberOfSheets -= 1;
                Context.AllowExportCustomers = false;
            }
        }

        /// <summary>
        /// Same pattern as the other handlers, for the supplier data set.
        /// </summary>
        private void OnSupplierCheckbox_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Context.NumberOfSheets += 1;
                Context.AllowExportSuppliers = true;
            }
            else
            {
                Context.NumberOfSheets -= 1;
                Context.AllowExportSuppliers = false;
            }
        }
    }
}
