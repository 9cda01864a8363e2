/*
 * Converts a stored byte array into an image source for one-way bindings.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace MiniPOS.Converters
{
    /// <summary>
    /// Shows a product's stored picture; no bytes give no image.
    /// </summary>
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var bytes = value as byte[];
            if (bytes == null || bytes.Length == 0)
                return null;
            // The factory opens a new stream over the same bytes each time the source is read, so
            // a reload never meets a used-up stream.
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Only one way bindings are supported with this converter");
        }
    }
}
