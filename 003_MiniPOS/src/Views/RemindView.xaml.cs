/*
 * Code-behind for a Xamarin.Forms page that builds its XAML-compiled layout and exposes the page's
 * binding context typed as a RemindViewModel.
 */
using System;
using MiniPOS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemindView : ContentPage
    {
        public RemindView()
        {
            // Creates the controls declared in the XAML, so any code that touches them must run
            // after this call.
            InitializeComponent();
        }
        /// <summary>
        /// A direct cast: it yields null while BindingContext is unset and throws
        /// InvalidCastException if it holds any other type.
        /// </summary>
        public RemindViewModel Context => (RemindViewModel)BindingContext;

        public void OnSendNotificationClicked(object sender, EventArgs e)
        {

        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void InterstitialAdShowClick(object sender, EventArgs e)
        {
            
        }
    }
}
