using Xamarin.Forms;

namespace MiniPOS.UserControls
{
    /// <summary>
    /// The picker of the list filters (category, unit); the Android head draws it.
    /// </summary>
    public class FilterPicker : Picker
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(FilterPicker), string.Empty);

        /// <summary>Name of the drawable behind the picker.</summary>
        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>Text size as a percentage of the native one (100 keeps it).</summary>
        public new float FontSize { get; set; } = 100;
    }
}
