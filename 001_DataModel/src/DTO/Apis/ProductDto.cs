/*
 * Describes a product with its pricing, minimum quantity and links to its tax, category, unit and
 * supplier. Each link appears both as an id and as an optional nested object.
 */
namespace DataModel.DTO.Apis
{
    public class ProductDto : AuditableEntity
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ThumbnailUrl { get; set; }
        /// <summary>
        /// Both prices and the tax rate are nullable, so a product may carry none of them.
        /// </summary>
        public decimal? PurchasePrice { get; set; }
        public decimal? Price { get; set; }
        public decimal? TaxRate { get; set; }

        public int MinQty { get; set; }
        public string UnitId { get; set; }
        public string CategoryId { get; set; }
        public string SupplierId { get; set; }
        public string TaxId { get; set; }
        public bool NeedUpdateBack { get; set; }

        /// <summary>
        /// These nested objects are filled in separately from their ids and can be null even when
        /// the id is set.
        /// </summary>
        public TaxDto Tax { get; set; }
        public CategoryDto Category { get; set; }

        public UnitDto Unit { get; set; }
        public SupplierDto Supplier { get; set; }
    }
}
