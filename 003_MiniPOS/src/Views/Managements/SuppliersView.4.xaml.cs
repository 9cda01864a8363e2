using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.Resources.Texts;

namespace MiniPOS.Views.Managements
{
    public partial class SuppliersView : ContentPage
    {
        private View CreateSupplierActionsView()
        {
            var actionsGrid = new Grid();
            // Two equal star columns split the row evenly between the edit and delete areas.
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The tap recognizer sits on the filled grid, so a tap anywhere in the coloured half
            // triggers the command, not only on the icon.
            var editArea = new Grid
            {
                BackgroundColor = Color.LimeGreen,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(editArea, 0);
            editArea.GestureRecognizers.Add(CreateSupplierTapRecognizer("BindingContext.UpdateSupplierCommand"));
            editArea.Children.Add(CreateActionIcon("edit_white.png"));
            actionsGrid.Children.Add(editArea);

            var deleteArea = new Grid
            {
                BackgroundColor = Color.Red,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(deleteArea, 1);
            deleteArea.GestureRecognizers.Add(CreateSupplierTapRecognizer("BindingContext.DeleteSupplierCommand"));
            deleteArea.Children.Add(CreateActionIcon("Delete.png"));
            actionsGrid.Children.Add(deleteArea);

            return actionsGrid;
        }

        private TapGestureRecognizer CreateSupplierTapRecognizer(string commandPath)
        {
            var tapRecognizer = new TapGestureRecognizer();
            // The command path starts with BindingContext because the source is the list view
            // itself, so the command is read from the list's binding context rather than from the
            // row's supplier item.
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: supplierListView));
            // Binding to "." passes the row's own binding context, the supplier, as the command
            // parameter.
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tapRecognizer;
        }

        private static View CreateActionIcon(string imageFile)
        {
            // Centering the holder keeps the 28 by 28 icon in the middle of its coloured area.
            var iconHolder = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var icon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28,
                Source = ImageSource.FromFile(imageFile)
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);

            iconHolder.Children.Add(icon);
            return iconHolder;
        }
    }
}
