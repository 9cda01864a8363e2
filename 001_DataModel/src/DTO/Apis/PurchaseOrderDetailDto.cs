/*
 * One purchase order line that ties a product and unit to a quantity and price.
 */
using DataModel.Enums;

namespace DataModel.DTO.Apis
{
    public class PurchaseOrderDetailDto : AuditableEntity
    {
        public string PurchaseOrderId { get; set; }
        public string ProductId { get; set; }

        public ProductDto Product { get; set; }

        public string UnitId { get; set; }

        public UnitDto Unit { get; set; }

        public int PurchaseQuantity { get; set; }

        /// <summary>
        /// The price is a nullable float and the quantity an int, unlike the decimal amounts on
        /// sales lines.
        /// </summary>
        public float? PurchasePrice { get; set; }

        public UpdateType UpdateType { get; set; }
    }
}
