using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.ViewModels.MainViewModels.MainViewModelItems;
using MiniPOS.ViewModels.MainViewModels.MainViewModelLayoutItems;
using MiniPOS.Views.MainViewLayouts;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage
    {
		/// <summary>
		/// Each member pairs a sort key, category or group name, with a direction; the StringValue
		/// attribute attaches a text to each member, kept apart from the member name.
		/// </summary>
		private enum FILTER
		{
			[StringValue("Alfabetski rastući")]
			CategoryNameAsc,
			[StringValue("Alfabetski padajući")]
			CategoryNameDesc,
			[StringValue("Rastuća")]
			GroupNameAsc,
			[StringValue("Padajuća")]
			GroupNameDesc
		}
	}
}
