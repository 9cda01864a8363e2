/*
 * A page that lists five fixed placeholder strings and responds to a tap on any row with an alert.
 * When the alert is dismissed, the row's selection is cleared.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreListView : ContentPage
    {
        public ObservableCollection<string> Items { get; set; }

        public StoreListView()
        {
            InitializeComponent();

            Items = new ObservableCollection<string>
            {
                "Item 1",
                "Item 2",
                "Item 3",
                "Item 4",
                "Item 5"
            };

            MyListView.ItemsSource = Items;
        }
         
        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // A null tapped item returns before the alert.
            if (e.Item == null)
                return;

            // The alert is awaited, so the row stays selected until OK is pressed, and only then
            // is SelectedItem reset.
            await DisplayAlert("Item Tapped", "An item was tapped.", "OK");

            //Deselect Item
            ((ListView)sender).SelectedItem = null;
        }
    }
}
