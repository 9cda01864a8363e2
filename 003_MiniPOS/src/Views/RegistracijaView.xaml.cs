/*
 * Backs a registration page: it shows the navigation back button, exposes its binding context as
 * the view model, and copies combo box selections into that view model's SelectedTcr.
 */
using DataModel.DTO.Apis;
using MiniPOS.ViewModels;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.UserControls;
using MiniPOS.ViewModels.Base;
using Syncfusion.SfNumericTextBox.XForms;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistracijaView : ContentPage
    {
        /// <summary>
        /// The cast throws if BindingContext holds another type.
        /// </summary>
        public RegistracijaViewModel Context => (RegistracijaViewModel)BindingContext;

        public RegistracijaView()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        private void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Null or an empty string clears the selection; any other value is passed on.
            if (e.Value != null && (!(e.Value is string) || !string.IsNullOrEmpty(e.Value as string)))
            {
                // A value that is not a StoreSettingDto, such as typed text, still ends up as null
                // here.
                Context.SelectedTcr = e.Value as StoreSettingDto;
            }
            else
            {
                Context.SelectedTcr = null;
            }
        }
    }
}
