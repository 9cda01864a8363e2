/*
 * Builds, on each call, a two-column grid with a green edit pane on the left and a red delete pane
 * on the right, each holding a centered 28×28 icon. Each pane has a tap recognizer whose command
 * comes from the BindingContext of the element named "listView" and whose parameter is the row's
 * own binding context. That element is found through the name scopes of the objects in
 * parentValues, so the field must be set before LoadDataTemplate runs for the lookup to succeed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MiniPOS.Views.Managements
{
    public partial class CategoryView : ContentPage
    {
        private sealed class RightSwipeTemplateFactory
        {
            /// <summary>
            /// Searched in array order by FindReference; when null, every name lookup returns null.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns a fresh grid each call; the two Star columns split the width equally between
            /// the panes.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootGrid = new Grid();
                // Gives the root grid a name scope of its own, separate from any scope held by the
                // objects in parentValues.
                NameScope.SetNameScope(rootGrid, new NameScope());
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var editGrid = new Grid
                {
                    BackgroundColor = Color.FromHex("#32CD32"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(editGrid, 0);
                var editTap = new TapGestureRecognizer();
                // The command is read from the BindingContext of the "listView" element, not from
                // the row's own context.
                editTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.UpdateCategoryCommand", source: FindReference("listView")));
                // Path "." makes the parameter the row's binding context itself, so the command
                // receives the tapped item.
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
                    HeightRequest = 28,
                    Source = ImageSource.FromFile("edit_white.png"),
                    WidthRequest = 28
                };
                // The icon grid defines no rows or columns, so row 0, column 0 is its single cell.
                Grid.SetRow(editImage, 0);
                Grid.SetColumn(editImage, 0);
                editIconGrid.Children.Add(editImage);
                editGrid.Children.Add(editIconGrid);
                rootGrid.Children.Add(editGrid);

                var deleteGrid = new Grid
                {
                    BackgroundColor = Color.Red,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // Column 1 puts the delete pane in the right half.
                Grid.SetColumn(deleteGrid, 1);
                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.DeleteCategoryCommand", source: FindReference("listView")));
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
                    HeightRequest = 28,
                    Source = ImageSource.FromFile("Delete.png"),
                    WidthRequest = 28
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);
                deleteIconGrid.Children.Add(deleteImage);
                deleteGrid.Children.Add(deleteIconGrid);
                rootGrid.Children.Add(deleteGrid);

                return rootGrid;
            }

            /// <summary>
            /// Returns the first match found in array order; entries that are not BindableObject or
            /// have no name scope are skipped, and null comes back when nothing matches.
            /// </summary>
            private object FindReference(string name)
            {
                if (parentValues == null)
                    return null;
                foreach (var value in parentValues)
                {
                    if (value is BindableObject bindable)
                    {
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
        }
    }
}
