/*
 * A popup page for picking a date, with its layout and bindings all defined in compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelectDateView : PopupPage
    {
        public PopupSelectDateView()
        {
            InitializeComponent();
        }
    }
}
