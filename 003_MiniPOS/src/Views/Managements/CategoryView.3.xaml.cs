using MiniPOS.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryView : ContentPage
    {
        public CategoryView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateCategoryItemTemplate()
        {
            // The factory runs once per realized item, so each card gets its own label and border.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = (Style)LookupStaticResource("CategoryNameStyle")
                };
                Grid.SetRow(nameLabel, 0);
                // Binds to the item's Name property, shown on at most two wrapped lines.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var border = new Border
                {
                    Thickness = 2
                };
                ((IDynamicResourceHandler)border).SetDynamicResource(Border.ColorProperty, "Gray-300");

                var card = new PancakeView
                {
                    Margin = new Thickness(5, 2, 5, 3),
                    Padding = new Thickness(5, 15),
                    BackgroundColor = (Color)LookupStaticResource("Gray-White"),
                    CornerRadius = 6,
                    Border = border,
                    Content = nameLabel
                };
                Grid.SetRow(card, 1);

                return card;
            });
        }

        /// <summary>
        /// Checks the page's own resources first, so a key defined there overrides the app-wide
        /// one. The fallback indexer throws if the key exists in neither dictionary.
        /// </summary>
        private object LookupStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
