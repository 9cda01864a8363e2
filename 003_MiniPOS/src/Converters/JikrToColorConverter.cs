using System;
using Xamarin.Forms;

namespace MiniPOS.Converters
{
    /// <summary>
    /// A receipt without a JIKR (not fiscalized yet) is shown red, a fiscalized one black.
    /// </summary>
    public class JikrToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Color.Red : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Only one way bindings are supported with this converter");
        }
    }
}
