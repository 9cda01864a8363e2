/*
 * One payment toward an order, stored as a payment type code and an amount.
 */
using SQLiteNetExtensions.Attributes;

namespace MiniPOS.Entity
{
    public class OrderPayment : Base.BaseModel
    {
        [ForeignKey(typeof(Order))]
        public string OrderId { get; set; }

        public int PaymentType { get; set; }

        public float Amount { get; set; }

        [ManyToOne]
        public Order Order { get; set; }
    }
}
