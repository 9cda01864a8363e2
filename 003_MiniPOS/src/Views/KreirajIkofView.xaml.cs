/*
 * Code-behind for a Xamarin.Forms page compiled from XAML, whose constructor builds the page's
 * markup and which holds focus and unfocus handlers for entries.
 */
using MiniPOS.ViewModels;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KreirajIkofView : ContentPage
    {
        public KreirajIkofView()
        {
            // Builds the controls declared in the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            
        }
    }
}
