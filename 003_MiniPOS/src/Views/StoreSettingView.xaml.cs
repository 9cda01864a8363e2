/*
 * Each time the page appears, StoreSettingViewModel reloads the store data from the saved setting.
 */
using MiniPOS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreSettingView : ContentPage
    {
        public StoreSettingViewModel Context => (StoreSettingViewModel)BindingContext;

        public StoreSettingView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // With null passed in, only the stored setting can replace the current data, and if
            // nothing is stored the current object is kept.
            await Context.InitializeAsync(null);
        }
    }
}
