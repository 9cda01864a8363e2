/*
 * Each time the page is shown, its view model reloads its data through InitializeAsync, not only
 * the first time.
 */
using MiniPOS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationSettingView : ContentPage
    {
        public ApplicationSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if BindingContext holds a different type.
        /// </summary>
        private ApplicationSettingViewModel Context => (ApplicationSettingViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Context.InitializeAsync(null);
        }
    }
}
