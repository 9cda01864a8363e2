/*
 * Carries one order line: quantity, discount and tax rate, the product, unit and tax references by
 * id, and the id of the parent order.
 */
using DataModel.Enums;

namespace DataModel.DTO.Apis
{
    public class OrderDetailDto : AuditableEntity
    {
        /// <summary>
        /// Unlike the other amounts, Price is nullable, so a line can arrive without a price.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal Discount { get; set; }
        public decimal TaxRate { get; set; }

        public string ProductId { get; set; }
        public ProductDto Product { get; set; }

        public string UnitId { get; set; }
        public UnitDto Unit { get; set; }

        public string TaxId { get; set; }

        public string OrderId { get; set; }

        /// <summary>
        /// New instances default to UpdateType.Descrease unless the sender sets another value.
        /// </summary>
        public UpdateType UpdateType { get; set; } = UpdateType.Descrease;
    }
}
