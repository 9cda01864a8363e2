using MiniPOS.CustomCells.Helpers;
using MiniPOS.CustomCells.Tools;
using DataModel;
using MiniPOS.Helpers;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

using MiniPOS.BusinessLayer.Middleware;
using Acr.UserDialogs;
using MiniPOS.LocalStorage;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleOrderView : ContentPage
	{
        /// <summary>
        /// Page for the current sale order; its layout and controls are defined in the XAML file,
        /// compiled at build time.
        /// </summary>
        public SaleOrderView ()
		{
            // Must run first: named XAML elements stay null until this call builds the page.
            InitializeComponent();
        }
    }
}
