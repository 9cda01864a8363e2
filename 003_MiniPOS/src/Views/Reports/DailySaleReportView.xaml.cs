using MiniPOS.Resources;
using MiniPOS.ViewModels;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailySaleReportView : ContentPage
    {
        /// <summary>
        /// Builds the daily sales report page; the XAML-compiled layout is loaded by
        /// InitializeComponent.
        /// </summary>
        public DailySaleReportView()
        {
            // Must run first so named XAML elements exist before any use.
            InitializeComponent();
        }
    }
}
