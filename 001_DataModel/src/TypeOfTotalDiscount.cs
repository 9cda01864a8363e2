/*
 * Two kinds of total discount, numbered from 1 so that a default 0 matches neither, and the fields
 * of a purchase order line.
 */
namespace DataModel
{
    public enum TypeOfTotalDiscount
    {
        Amount = 1,
        Percentage = 2
    }
}

namespace DataModel.DTO
{
    public class ProductInPurchaseOrderDto
    {
        public string Name { get; set; }
        public float PurchaseQuantity { get; set; }
        public float PurchasePrice { get; set; }
    }
}
