/*
 * One product line of a purchase order, linked to its order, product and unit, with a purchase
 * quantity and a unit purchase price.
 */
using SQLiteNetExtensions.Attributes;
using System.Linq;

namespace MiniPOS.Entity
{
    public class PurchaseOrderDetail : Base.BaseModel
    {
        [ForeignKey(typeof(PurchaseOrder))]
        public string PurchaseOrderId { get; set; }

        public string ProductId { get; set; }

        public string UnitId { get; set; }

        public float PurchaseQuantity { get; set; }

        public float PurchasePrice { get; set; }

        [SQLite.Ignore]
        public string PurchasePriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(PurchasePrice);

        /// <summary>
        /// Cascade-aware SQLiteNetExtensions calls also follow the Product and Unit links.
        /// </summary>
        [ManyToOne(CascadeOperations = CascadeOperation.All)]
        public Product Product { get; set; }

        [ManyToOne(CascadeOperations = CascadeOperation.All)]
        public Unit Unit { get; set; }

        [ManyToOne]
        public PurchaseOrder PurchaseOrder { get; set; }

        /// <summary>
        /// Quantity times unit price, e.g. 3 × 1.5 = 4.5, with no discount or tax.
        /// </summary>
        [SQLite.Ignore]
        public float TotalPrice { get => PurchaseQuantity * PurchasePrice; }

        [SQLite.Ignore]
        public string TotalPriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(TotalPrice);
    }
}
