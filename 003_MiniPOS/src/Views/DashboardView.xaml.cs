/*
 * Compiled XAML dashboard page; the constructor loads its markup, and Context reads the binding
 * context as the dashboard view model.
 */
using MiniPOS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentPage
    {
        /// <summary>
        /// Hard cast: a binding context of any other type throws InvalidCastException, while null
        /// gives null.
        /// </summary>
        private DashboardViewModel Context => (DashboardViewModel)BindingContext;

        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
