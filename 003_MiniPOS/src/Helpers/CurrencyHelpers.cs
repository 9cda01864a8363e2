using Xamarin.Forms;

namespace MiniPOS.Helpers
{
    /// <summary>
    /// Price formatting extensions for float and decimal. Each method sets a fixed "#,##0.00"
    /// pattern and _systemDef to false, so with these locals the custom-pattern branch runs.
    /// FormatPrice also appends a space and the euro sign.
    /// </summary>
    public static class CurrencyHelpers
    {   
        public static string FormatPrice(this float price)
        {
            bool _systemDef = false;
            var _format = "#,##0.00";
            var _CurrencySymbol = "€";

            if (!string.IsNullOrEmpty(_format) && !_systemDef)
            {
                if (!string.IsNullOrEmpty(_CurrencySymbol))
                    return price.ToString(_format) + " " + _CurrencySymbol;
                else
                    return price.ToString(_format);
            }
            else
            {
                // Culture branch: resolves a specific culture from the current culture's name and
                // applies its currency format "c".
                var format_provider = System.Globalization.CultureInfo.GetCultureInfo(
                    System.Globalization.CultureInfo.CreateSpecificCulture(
                        System.Globalization.CultureInfo.CurrentCulture.Name).Name);

                return string.Format(format_provider, "{0:c}", price); // use for using default system culture
            }

        }

        public static string FormatPriceWithoutSymbol(this float price)
        {   
            var _format = "#,##0.00";
            bool _systemDef = false;

            if (!string.IsNullOrEmpty(_format) && !_systemDef)
            {   
                // Always two decimals: -3f gives "-3.00" and 0.5f gives "0.50".
                return price.ToString(_format);
            }
            else
            {
                var format_provider = System.Globalization.CultureInfo.GetCultureInfo(
                    System.Globalization.CultureInfo.CreateSpecificCulture(
                        System.Globalization.CultureInfo.CurrentCulture.Name).Name);

                return string.Format(format_provider, "{0:n2}", price); // use for using default system culture
            }

        }

        /// <summary>
        /// Same logic as the float overload; the value stays decimal until it is rounded to two
        /// places.
        /// </summary>
        public static string FormatPriceWithoutSymbol(this decimal price)
        {
            var _format = "#,##0.00";
            bool _systemDef = false;

            if (!string.IsNullOrEmpty(_format) && !_systemDef)
            {
                return price.ToString(_format);
            }
            else
            {
                var format_provider = System.Globalization.CultureInfo.GetCultureInfo(
                    System.Globalization.CultureInfo.CreateSpecificCulture(
                        System.Globalization.CultureInfo.CurrentCulture.Name).Name);

                return string.Format(format_provider, "{0:n2}", price); // use for using default system culture
            }

        }
    }
}
