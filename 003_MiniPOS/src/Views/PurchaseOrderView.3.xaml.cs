using Xamarin.Forms;

namespace MiniPOS.Views
{
    public partial class PurchaseOrderView : ContentPage
    {
        private sealed class PurchaseOrderItemTemplate
        {
            /// <summary>
            /// Reads root to locate the list; root must be set before LoadDataTemplate runs.
            /// </summary>
            internal object[] parentValues;

            internal PurchaseOrderView root;

            public PurchaseOrderItemTemplate()
            {
            }

            /// <summary>
            /// Builds a fresh row each call, two equal star columns giving the edit and delete
            /// areas half the width each.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid itemGrid = new Grid();
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // The command bindings below use this element as their source, so commands resolve
                // from the list's own BindingContext rather than the row's. If no element has this
                // name, the lookup yields null and the bindings fall back to the row's item, where
                // the command paths are not found.
                object purchaseOrderList = root.FindByName("productInPurchaseOrderList");

                Grid editArea = new Grid();
                editArea.SetValue(Grid.ColumnProperty, 0);
                editArea.BackgroundColor = Color.FromRgba(50, 205, 50, 255);
                editArea.HorizontalOptions = LayoutOptions.Fill;
                editArea.VerticalOptions = LayoutOptions.Fill;

                TapGestureRecognizer editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UpdateItemCommand", source: purchaseOrderList));
                // "." binds the row's own BindingContext, so the command receives that row's line
                // item; the same holds for the delete parameter.
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                editArea.GestureRecognizers.Add(editTap);

                Grid editIconGrid = new Grid();
                // Centring this inner grid keeps the 28x28 icon in the middle while the outer area
                // fills its column, so the whole coloured half stays tappable.
                editIconGrid.HorizontalOptions = LayoutOptions.Center;
                editIconGrid.VerticalOptions = LayoutOptions.Center;

                Image editImage = new Image();
                editImage.SetValue(Grid.RowProperty, 0);
                editImage.SetValue(Grid.ColumnProperty, 0);
                editImage.BackgroundColor = Color.Transparent;
                editImage.HeightRequest = 28.0;
                editImage.Source = ImageSource.FromFile("edit_white.png");
                editImage.WidthRequest = 28.0;
                editIconGrid.Children.Add(editImage);
                editArea.Children.Add(editIconGrid);
                itemGrid.Children.Add(editArea);

                Grid deleteArea = new Grid();
                deleteArea.SetValue(Grid.ColumnProperty, 1);
                deleteArea.BackgroundColor = Color.Red;
                deleteArea.HorizontalOptions = LayoutOptions.Fill;
                deleteArea.VerticalOptions = LayoutOptions.Fill;

                TapGestureRecognizer deleteTap = new TapGestureRecognizer();
                // Same list source as the edit tap, but runs the delete command.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteItemInPurchaseOrderCommand", source: purchaseOrderList));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteArea.GestureRecognizers.Add(deleteTap);

                Grid deleteIconGrid = new Grid();
                deleteIconGrid.HorizontalOptions = LayoutOptions.Center;
                deleteIconGrid.VerticalOptions = LayoutOptions.Center;

                Image deleteImage = new Image();
                deleteImage.SetValue(Grid.RowProperty, 0);
                deleteImage.SetValue(Grid.ColumnProperty, 0);
                deleteImage.BackgroundColor = Color.Transparent;
                deleteImage.HeightRequest = 28.0;
                deleteImage.Source = ImageSource.FromFile("Delete.png");
                deleteImage.WidthRequest = 28.0;
                deleteIconGrid.Children.Add(deleteImage);
                deleteArea.Children.Add(deleteIconGrid);
                itemGrid.Children.Add(deleteArea);

                return itemGrid;
            }
        }
    }
}
