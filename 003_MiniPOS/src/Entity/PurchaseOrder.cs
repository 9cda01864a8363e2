/*
 * Header of a purchase from a supplier: number, date, totals, discount, tax and notes, with its
 * detail lines linked one-to-many.
 */
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;


namespace MiniPOS.Entity
{
    public class PurchaseOrder : Base.BaseModel
    {
        public string PurchaseOrderNumber { get; set; }

        public long PurchaseOrderDate { get; set; }

        public float PurchaseTotalPrice { get; set; }

        [SQLite.Ignore]
        public string PurchaseTotalPriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(PurchaseTotalPrice);

        public float PurchaseDiscount { get; set; }

        public float TaxAmount { get; set; }

        [SQLite.Ignore]
        public string PurchaseDiscountStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(PurchaseDiscount);

        public int PurchaseDiscountType { get; set; }

        public string SupplierId { get; set; }

        public string Creator { get; set; }

        public string Notes{ get; set; }

        [ManyToOne]
        public Supplier Supplier { get; set; }

        [OneToMany]
        public List<PurchaseOrderDetail> PurchaseOrderDetails { get; set; }

        /// <summary>
        /// Reads the date as milliseconds since 1970-01-01; 0 gives that date itself.
        /// </summary>
        [SQLite.Ignore]
        public DateTime PurchaseOrderDateValue { get => new DateTime(1970, 1, 1).AddMilliseconds(PurchaseOrderDate); }

        /// <summary>
        /// Subtracts the discount as a plain amount, e.g. 100 - 15 = 85, whatever
        /// PurchaseDiscountType holds; TaxAmount is not included.
        /// </summary>
        [SQLite.Ignore]
        public float FinalPrice { get => PurchaseTotalPrice - PurchaseDiscount; }

        [SQLite.Ignore]
        public string FinalPriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(FinalPrice);
    }
}
