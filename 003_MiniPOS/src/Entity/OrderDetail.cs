/*
 * One product line of an order, linked to its order, product and unit, with unit price, quantity,
 * discount and tax data.
 */
using SQLiteNetExtensions.Attributes;

namespace MiniPOS.Entity
{
    public class OrderDetail : Base.BaseModel
    {
        [ForeignKey(typeof(Order))]
        public string OrderId { get; set; }

        public string ProductId { get; set; }

        public string UnitId { get; set; }

        public float Quantity { get; set; }

        public float Price { get; set; }

        public float Discount { get; set; }

        public float TaxRate { get; set; }

        public string TaxId { get; set; }

        [SQLite.Ignore]
        public string PriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(Price);

        /// <summary>
        /// Cascade-aware SQLiteNetExtensions calls also follow the Product and Unit links.
        /// </summary>
        [ManyToOne(CascadeOperations = CascadeOperation.All)]
        public Product Product { get; set; }

        [ManyToOne(CascadeOperations = CascadeOperation.All)]
        public Unit Unit { get; set; }

        [ManyToOne]
        public Order Order { get; set; }

        /// <summary>
        /// Only price times quantity, e.g. 2.5 × 4 = 10; Discount and TaxRate are not applied here.
        /// </summary>
        [SQLite.Ignore]
        public float TotalPrice { get => Price * Quantity; }

        [SQLite.Ignore]
        public string TotalPriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(TotalPrice);
    }
}
