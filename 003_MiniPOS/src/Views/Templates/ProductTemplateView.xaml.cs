/*
 * Code-behind for a content view whose XAML is compiled at build time; it only loads that markup.
 */
using MiniPOS.Extensions;
using MiniPOS.Services;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductTemplateView : ContentView
	{
		public ProductTemplateView()
		{
            // Builds the elements declared in the paired XAML; named elements are null until this
            // runs.
            InitializeComponent();
		}
	}
}
