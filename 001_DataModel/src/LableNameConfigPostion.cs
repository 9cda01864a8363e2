/*
 * Four label positions numbered 0 to 3: name, quantity, price and total price.
 */
namespace DataModel
{
    public enum LableNameConfigPostion
    {
        NameLable = 0,
        QuantityLable = 1,
        PriceLable = 2,
        TotalPriceLable = 3
    }
}
