/*
 * Code-behind for a content page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace MiniPOS.Views
{
    public partial class AddSupplierView : ContentPage
    {
        public AddSupplierView()
        {
            InitializeComponent();
        }
    }
}
