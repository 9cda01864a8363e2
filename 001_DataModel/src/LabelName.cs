/*
 * Eleven label fields numbered 0 to 10, from product name and prices through discount, received
 * money, refund, receipt date and mobile.
 */
namespace DataModel
{
    public enum LabelName
    {
        ProductName = 0,
        Quantity = 1,
        Price = 2,
        TotalPriceByItem = 3,
        ProvisionalSum = 4,
        TotalPrice = 5,
        DiscountAmount = 6,
        ReceivedMoney = 7,
        Refund = 8, 
        ReceiptDate = 9,
        Mobile = 10
    }
}
