/*
 * Header of a purchase from a supplier, with its date, totals, discount and the collection of its
 * lines.
 */
using System;
using System.Collections.Generic;

namespace DataModel.DTO.Apis
{
    public class PurchaseOrderDto : AuditableEntity
    {
        public string PurchaseOrderNumber { get; set; }
        public DateTime PurchaseOrderDate { get; set; }

        /// <summary>
        /// The total and discount are nullable floats while TaxAmount is a decimal, so combining
        /// them in arithmetic needs an explicit conversion.
        /// </summary>
        public float? PurchaseTotalPrice { get; set; }
        public float? PurchaseDiscount { get; set; }
        public int PurchaseDiscountType { get; set; }
        public decimal TaxAmount { get; set; }
        public string SupplierId { get; set; }

        public string Notes { get; set; }
        public SupplierDto Supplier { get; set; }



        /// <summary>
        /// This collection has no initializer, so it may be null.
        /// </summary>
        public ICollection<PurchaseOrderDetailDto> PurchaseOrderDetails { get; set; }
    }
}
