/*
 * Frame-based badge whose label shows uppercased initials built from AbbrText. Changing AbbrText
 * recomputes the text, while TextColor and FontSize are copied straight onto the label when they
 * change.
 */
using System.Linq;
using Xamarin.Forms;

namespace MiniPOS.UserControls
{
    /// <summary>
    /// A round badge with the initials of AbbrText (up to two words).
    /// </summary>
    public class SfCircleView : Frame
    {
        public static readonly BindableProperty AbbrTextProperty =
            BindableProperty.Create(nameof(AbbrText), typeof(string), typeof(SfCircleView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfCircleView)bindable).UpdateText());

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfCircleView), Color.White,
                propertyChanged: (bindable, oldValue, newValue) => ((SfCircleView)bindable)._label.TextColor = (Color)newValue);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfCircleView), 14d,
                propertyChanged: (bindable, oldValue, newValue) => ((SfCircleView)bindable)._label.FontSize = (double)newValue);

        /// <summary>
        /// Starts white to match TextColor's default, since the change callback only runs on later
        /// assignments.
        /// </summary>
        private readonly Label _label = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Color.White
        };

        public SfCircleView()
        {
            // Zero padding lets the centred label use the frame's full area.
            Padding = 0;
            HasShadow = false;
            Content = _label;
        }

        public string AbbrText
        {
            get { return (string)GetValue(AbbrTextProperty); }
            set { SetValue(AbbrTextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// The converter lets XAML give named sizes as well as numbers.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        private void UpdateText()
        {
            // Null becomes empty and runs of spaces are dropped, so every word has at least one
            // character for w[0].
            var words = (AbbrText ?? string.Empty).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Only the first two words count, so "mini pos shop" gives "MP". One word gives one
            // letter, and no words give an empty label.
            _label.Text = string.Concat(words.Take(2).Select(w => char.ToUpper(w[0])));
        }
    }
}
