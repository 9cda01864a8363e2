using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MiniPOS.Views
{
    public partial class MainView
    {
        /// <summary>
        /// Builds one product tile as the template's visual root.
        /// </summary>
        private object LoadProductTemplate()
        {
            var root = new Grid
            {
                Margin = new Thickness(2),
                HeightRequest = 66
            };
            // Each tile gets its own name scope, so registering "label" below cannot clash with
            // the same name in other tiles built from this template.
            var nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);

            var frame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 6f,
                HasShadow = false,
                IsClippedToBounds = true
            };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-White");
            frame.SetDynamicResource(Frame.BorderColorProperty, "Gray-300");

            var content = new Grid
            {
                Padding = new Thickness(8),
                RowSpacing = 0
            };
            // Star rows split the content height 1:3:2; for example, 66 minus 16 of padding leaves
            // 50, giving rows of about 8.3, 25 and 16.7.
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(header, 0);
            var headerTap = new TapGestureRecognizer();
            // The tile's BindingContext is the product, so the command is looked up on
            // productList's context while "." passes the product itself as the parameter.
            headerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewProductCommand", source: productList));
            headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            header.GestureRecognizers.Add(headerTap);

            var priceLabel = new Label
            {
                Style = (Style)FindTemplateResource("ProductPriceStyle")
            };
            priceLabel.SetBinding(Label.TextProperty, new Binding("PriceStr"));
            header.Children.Add(priceLabel);

            var menuLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "\uF141",
                TextColor = (Color)FindTemplateResource("colAcc"),
                VerticalTextAlignment = TextAlignment.Center,
                StyleId = "label"
            };
            nameScope.RegisterName("label", menuLabel);
            var menuTap = new TapGestureRecognizer();
            // Same command and parameter as the price row, so tapping the icon or the price opens
            // the same product.
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewProductCommand", source: productList));
            menuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            menuLabel.GestureRecognizers.Add(menuTap);
            // The icon glyph renders only with the platform-specific Font Awesome family name;
            // other platforms fall back to the default font.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    menuLabel.FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Solid";
                    break;
                case Device.iOS:
                    menuLabel.FontFamily = "Font Awesome 5 Free";
                    break;
                default:
                    menuLabel.FontFamily = null;
                    break;
            }
            header.Children.Add(menuLabel);
            content.Children.Add(header);

            var image = new CachedImage
            {
                Margin = new Thickness(20, 5, 20, 5),
                Aspect = Aspect.AspectFill,
                CacheType = CacheType.Memory,
                DownsampleToViewSize = true,
                HeightRequest = 110,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("picture_icon.png"),
                TransformPlaceholders = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(image, 1);
            image.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");
            // Image visibility follows a setting on the list's parent context, so every tile shows
            // or hides its picture together.
            image.SetBinding(VisualElement.IsVisibleProperty, new Binding("Parent.BindingContext.IsEnableDisplayProductImage", source: productList));
            image.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)FindTemplateResource("ByteArrayToImage")));
            content.Children.Add(image);

            var nameLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = (string)FindTemplateResource("PoppinsRegular"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 18 : 14,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 3,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // Line height is set only on Android and iOS; other platforms keep the label's
                    // default.
                    nameLabel.LineHeight = 0.8;
                    break;
                case Device.iOS:
                    nameLabel.LineHeight = 1.0;
                    break;
            }
            Grid.SetRow(nameLabel, 1);
            // On phones the name spans rows 1 and 2, and on tablets only row 1, so it shares row 1
            // with the image either way.
            Grid.SetRowSpan(nameLabel, Device.Idiom == TargetIdiom.Tablet ? 1 : 2);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLabel.SetDynamicResource(Label.TextColorProperty, "colPrim");
            content.Children.Add(nameLabel);

            frame.Content = content;
            root.Children.Add(frame);
            return root;
        }

        /// <summary>
        /// Looks in this view's resources first, then the application's; the application indexer
        /// throws if the key exists in neither.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
