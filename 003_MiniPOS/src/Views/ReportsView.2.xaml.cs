using MiniPOS.ViewModels;
using MiniPOS.Views.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsView : ContentPage
    {
        private ReportsViewModel vm;
        public ReportsView()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            vm = new ReportsViewModel();
            // All XAML bindings on this page resolve against this view model.
            BindingContext = vm;
        }

    }
}
