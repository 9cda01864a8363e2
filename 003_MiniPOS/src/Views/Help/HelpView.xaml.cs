using MiniPOS.ViewModels.Help;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpView : ContentPage
    {
        public HelpView ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts BindingContext on each access; a context of any type other than HelpViewModel
        /// throws InvalidCastException.
        /// </summary>
        public HelpViewModel Context => (HelpViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs every time the page appears, so the view model reinitializes on each visit,
            // with null passed as its argument.
            await Context.InitializeAsync(null);
        }
    }
}
