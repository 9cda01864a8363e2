/*
 * Transfer shape of a sales order, holding header totals, the customer, line items and payments,
 * along with business-unit, operator and TCR codes and several status flags.
 */
using System;
using System.Collections.Generic;

namespace DataModel.DTO.Apis
{
    public class OrderDto : AuditableEntity
    {
        public string OrderNo { get; set; }

        public long OrderStatusId { get; set; }

        public string CustomerId { get; set; }

        public DateTime OrderDate { get; set; }
        /// <summary>
        /// TotalPrice, TaxAmount, DiscountAmount and RefundedAmount are non-nullable decimals, so
        /// any amount left unset reads as zero rather than null.
        /// </summary>
        public decimal TotalPrice { get; set; }

        public decimal TaxAmount { get; set; }

        public decimal DiscountAmount { get; set; }
        public decimal RefundedAmount { get; set; }
        public string Notes { get; set; }

        public string Ikof { get; set; }
        public string Jikr { get; set; }
        public string Pib { get; set; }
        public string BusinessUnitCode { get; set; }
        public string OperaterCode { get; set; }
        public string TcrCode { get; set; }
        public int Broj{ get; set; }

        public DateTime? DueDate { get; set; }

        /// <summary>
        /// These members are virtual, so derived types can override them. The nullable flags below
        /// can be left unset, which is distinct from false.
        /// </summary>
        public virtual bool Cash { get; set; }
        public virtual bool Stornirano { get; set; }

        public virtual int? TableNo { get; set; }
        public virtual bool? IsOrder { get; set; }
        public virtual bool? IsOffLine { get; set; }
        public virtual bool? IsCorrective { get; set; }
        public virtual bool? IsVoid { get; set; }
        public virtual DateTime? DatumFiskal { get; set; }

        /// <summary>
        /// The customer and both collections are nested objects beside the id fields. The
        /// collections have no initializer and may be null.
        /// </summary>
        public CustomerDto Customer { get; set; }
        public ICollection<OrderDetailDto> OrderDetails { get; set; }

        public ICollection<OrderPaymentDto> OrderPayments { get; set; }

        public  bool CashInvoice { get; set; }
    }
}
