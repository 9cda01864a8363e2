using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace MiniPOS.Views.Managements
{
    public partial class UnitView : ContentPage
    {
        private DataTemplate CreateUnitItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var card = new PancakeView
                {
                    Margin = new Thickness(5, 2, 5, 3),
                    Padding = new Thickness(5, 15),
                    BackgroundColor = (Color)FindResource("Gray-White"),
                    CornerRadius = 6
                };
                Grid.SetRow(card, 1);

                var border = new Border { Thickness = 2 };
                ((IDynamicResourceHandler)border).SetDynamicResource(Border.ColorProperty, "Gray-300");
                card.Border = border;

                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = (Style)FindResource("UnitNameStyle")
                };
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                card.Content = nameLabel;
                return card;
            });
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's, so a page entry overrides
        /// an app-wide key of the same name; returns null when neither has it.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
