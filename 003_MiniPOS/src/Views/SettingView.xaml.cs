/*
 * Runs the settings list page: tapping a setting item builds the page type that item names and
 * pushes it, and any other tap shows the view model's message instead.
 */
using Syncfusion.ListView.XForms;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingView : ContentPage
    {
        public SettingView()
        {
            InitializeComponent();
        }

        private MiniPOS.ViewModels.SettingViewModel Context => (MiniPOS.ViewModels.SettingViewModel)BindingContext;

        private async void Setting_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e.ItemData != null)
            {
                Models.SettingItem item = e.ItemData as Models.SettingItem;
                if (item != null)
                {
                    // item.Type must be a Page subclass with a public parameterless constructor,
                    // or creating the instance or the cast throws.
                    Page page = (Page)Activator.CreateInstance(item.Type);
                    NavigationPage.SetBackButtonTitle(page, "");
                    await Navigation.PushAsync(page);
                    return;
                }
            }
            // Reached when the tapped data is null or is not a SettingItem.
            Context.ShowMessage();
        }
    }
}
