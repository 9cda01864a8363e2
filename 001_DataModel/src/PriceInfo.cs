/*
 * Price breakdown in one numeric type T: gross price, net price, tax rate and tax value.
 */
namespace DataModel
{
    public class PriceInfo<T>
    {
        public T TaxValue { get; set; }
        public T Price { get; set; }
        public T NetPrice { get; set; }
        public T TaxRate { get; set; }
    }
}
