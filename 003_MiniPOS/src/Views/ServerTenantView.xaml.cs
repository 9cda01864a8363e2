/*
 * Code-behind for a page whose content and bindings are all set by its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerTenantView : ContentPage
    {
        public ServerTenantView()
        {
            InitializeComponent();
        }
    }
}
