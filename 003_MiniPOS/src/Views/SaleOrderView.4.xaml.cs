using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Visits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderView : ContentPage
    {
        public SaleOrderView()
        {
            InitializeComponent();

            // The view model gets the page's Navigation and the search box directly, so it can
            // push pages and work with the search text.
            BindingContext = new SaleOrderViewModel(Navigation, txtSearchItems);
        }

        // Edit and delete actions shown for an order line.
        private DataTemplate CreateItemActionsTemplate()
        {
            // The factory runs once per row, so every line gets its own grids and gesture
            // recognizers.
            return new DataTemplate(() =>
            {
                var actionsGrid = new Grid();
                // Two equal star columns split the row width evenly between edit and delete.
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The tap recognizer is attached to the full-size coloured grid, so the whole half
                // is tappable, not only the icon.
                var editGrid = new Grid
                {
                    BackgroundColor = Color.Green,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(editGrid, 0);

                var editTap = new TapGestureRecognizer();
                // Inside the template the BindingContext is the order line, so the command is
                // resolved through listView's BindingContext, which is the page's view model set
                // in the constructor.
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UpdateItemCommand", source: listView));
                // "." passes the order line itself as the command parameter, so the view model
                // knows which line to edit.
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                editGrid.GestureRecognizers.Add(editTap);

                var editIconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var editImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("edit_white.png")
                };
                Grid.SetRow(editImage, 0);
                Grid.SetColumn(editImage, 0);
                editIconGrid.Children.Add(editImage);
                editGrid.Children.Add(editIconGrid);
                actionsGrid.Children.Add(editGrid);

                var deleteGrid = new Grid
                {
                    BackgroundColor = Color.Red,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(deleteGrid, 1);

                var deleteTap = new TapGestureRecognizer();
                // Bound through listView for the same reason as the edit command; the command
                // lives on the view model, not on the line.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteItemInSaleOrderCommand", source: listView));
                // The tapped order line is the parameter that the delete command removes.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteGrid.GestureRecognizers.Add(deleteTap);

                var deleteIconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);
                deleteIconGrid.Children.Add(deleteImage);
                deleteGrid.Children.Add(deleteIconGrid);
                actionsGrid.Children.Add(deleteGrid);

                return actionsGrid;
            });
        }
    }
}
