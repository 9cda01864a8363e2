using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitView : ContentPage
    {
        public UnitView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each row splits into two equal columns: edit on the left, delete on the right.
        /// </summary>
        private DataTemplate CreateUnitItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid();
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var editGrid = CreateActionGrid(Color.LimeGreen, "BindingContext.UpdateUnitCommand", "edit_white.png");
                Grid.SetColumn(editGrid, 0);
                itemGrid.Children.Add(editGrid);

                var deleteGrid = CreateActionGrid(Color.Red, "BindingContext.DeleteUnitCommand", "Delete.png");
                Grid.SetColumn(deleteGrid, 1);
                itemGrid.Children.Add(deleteGrid);

                return itemGrid;
            });
        }

        /// <summary>
        /// The outer grid fills its cell so the whole colored area takes the tap, not only the
        /// icon.
        /// </summary>
        private Grid CreateActionGrid(Color backgroundColor, string commandPath, string iconFile)
        {
            var actionGrid = new Grid
            {
                BackgroundColor = backgroundColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var tap = new TapGestureRecognizer();
            // The command is read from the list view's BindingContext, the page view model,
            // because an item's own BindingContext is the unit and holds no commands.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: listView));
            // "." passes the whole unit bound to this row, so the command knows which unit to edit
            // or delete.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            actionGrid.GestureRecognizers.Add(tap);

            var iconGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // The icon stays at 28 by 28, centered by iconGrid.
            var icon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28,
                Source = iconFile
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);

            iconGrid.Children.Add(icon);
            actionGrid.Children.Add(iconGrid);
            return actionGrid;
        }
    }
}
