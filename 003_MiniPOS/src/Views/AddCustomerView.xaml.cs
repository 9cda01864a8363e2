/*
 * Code-behind for a customer-entry page that switches the app's Android soft-keyboard mode while
 * the page is shown and copies three combo-box selections into the bound view model. Each
 * selection handler turns a null or empty-string value into null and otherwise casts the value to
 * the matching item view model.
 */
using MiniPOS.ViewModels;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCustomerView : ContentPage
    {
        public AddCustomerView()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The keyboard mode is an application-level setting, so Resize stays in effect until
            // OnDisappearing restores Pan.
            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        /// <summary>
        /// The cast throws if BindingContext holds another type, and each handler relies on it
        /// being set.
        /// </summary>
        private AddCustomerViewModel Context => (AddCustomerViewModel)BindingContext;
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }

        private void OnOrganizationUnit_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A null or empty-string value counts as a cleared selection; any other non-matching
            // type fails the cast below.
            if (e.Value == null || (e.Value is string && string.IsNullOrEmpty((string)e.Value)))
                Context.SelectedOrganizationUnit = null;
            else
                Context.SelectedOrganizationUnit = (OrganizationUnitViewModel)e.Value;
        }

        private void OnCustomerType_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == null || (e.Value is string && string.IsNullOrEmpty((string)e.Value)))
                Context.SelectedCustomerType = null;
            else
                Context.SelectedCustomerType = (CustomerTypeViewModel)e.Value;
        }

        private void OnDiscountRate_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == null || (e.Value is string && string.IsNullOrEmpty((string)e.Value)))
                Context.SelectedDiscountRate = null;
            else
                Context.SelectedDiscountRate = (DiscountRateViewModel)e.Value;
        }
    }
}
