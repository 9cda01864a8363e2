/*
 * Extends Product with a report total and its text form, formatted without a currency symbol.
 */
using MiniPOS.Entity;
using MiniPOS.Helpers;

namespace MiniPOS.Models
{
    public class ProductReportItem : Product
    {
        /// <summary>
        /// Ukupno
        /// </summary>
        public float Total { set; get; }
        public string TotalStr => CurrencyHelpers.FormatPriceWithoutSymbol(Total);
    }

}
