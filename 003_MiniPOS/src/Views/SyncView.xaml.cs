/*
 * Each time the page appears, SyncViewModel runs InitializeAsync, so its data is refreshed on
 * every visit rather than once.
 */
using MiniPOS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncView : ContentPage
    {
        /// <summary>
        /// The cast throws if BindingContext is not a SyncViewModel.
        /// </summary>
        public SyncViewModel Context => (SyncViewModel)BindingContext;

        public SyncView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Context.InitializeAsync(null);
        }
    }
}
