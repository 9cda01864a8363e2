/*
 * One payment toward an order, linked by OrderId.
 */
namespace DataModel.DTO.Apis
{
    public class OrderPaymentDto : AuditableEntity
    {
        public string OrderId { get; set; }
        public int PaymentType { get; set; }
        public decimal Amount { get; set; }
    }
}
