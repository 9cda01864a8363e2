/*
 * Turns a bound value into a grid row or column size, collapsing it to zero for null or anything
 * not "true", and refuses to convert back.
 */
using System;
using Xamarin.Forms;

namespace MiniPOS.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            if (Object.Equals(value, null))
            {
                return new GridLength(0);
            }                

            // Matching on the lowercased text accepts both a bool true and the string "True";
            // phones size to content, other devices take a 0.3 star share.
            if (value.ToString().ToLower() == "true")
            {
                if(Device.Idiom == TargetIdiom.Phone)
                    return GridLength.Auto;
                else
                    return new GridLength(0.3, GridUnitType.Star);
            }                
            else
            {
                return new GridLength(0);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Only one way bindings are supported with this converter");
        }
    }
}
