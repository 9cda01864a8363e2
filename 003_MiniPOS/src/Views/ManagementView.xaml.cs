/*
 * Opens a new page for a tapped management list entry, building the page from the Type that entry
 * carries.
 */
using Xamarin.Forms;
using MiniPOS.ViewModels;
using MiniPOS.Models;
using Syncfusion.ListView.XForms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagementView
    {
        public ManagementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Direct cast: throws if BindingContext is set to anything other than a
        /// ManagementViewModel.
        /// </summary>
        public ManagementViewModel Context => (ManagementViewModel)BindingContext;

        private async void Management_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (!(e.ItemData is null))
            {
                // The entry's Type needs a parameterless constructor and must derive from Page,
                // otherwise this line throws.
                var page = (Page)System.Activator.CreateInstance((e.ItemData as Management).Type);
                await Navigation.PushAsync(page);
            }
        }
    }
}
