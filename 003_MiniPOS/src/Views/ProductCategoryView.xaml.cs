/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductCategoryView : ContentPage
	{
		public ProductCategoryView()
		{
			// Builds the XAML-declared controls.
			InitializeComponent();
		}
	}
}
