/*
 * Stored quantity of a product in a unit, linked to both.
 */
using SQLiteNetExtensions.Attributes;

namespace MiniPOS.Entity
{
    public class StockBalance : Base.BaseModel
    {
        public string ProductId { get; set; }

        public string UnitId { get; set; }

        public float Quantity { get; set; }

        /// <summary>
        /// Not stored; holds a quantity set by the caller, separate from Quantity.
        /// </summary>
        [SQLite.Ignore]
        public float QuantityInStock { get; set; }

        [ManyToOne]
        public Product Product { get; set; }

        [ManyToOne]
        public Unit Unit { get; set; }
    }
}
