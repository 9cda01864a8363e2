/*
 * Local sales order record holding totals, fiscal identifiers and relations to a customer, its
 * detail lines and its payments. Dates are kept as millisecond counts since the Unix epoch.
 * Properties marked [Ignore] expose them as DateTime and as formatted price strings, so SQLite
 * stores only the raw numbers. BindData takes only an OrderDto, with no DbContext, and copies just
 * the Id and order date.
 */
using DataModel.DTO.Apis;
using MiniPOS.Entity.Base;
using MiniPOS.Helpers;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Order : BaseModel
    {
        public string OrderNumber { get; set; }
        /// <summary>
        /// Milliseconds since the Unix epoch; OrderDateValue turns this back into a DateTime.
        /// </summary>
        public long OrderDate { get; set; }
        public float TotalPrice { get; set; }
        [Ignore]
        public string TotalPriceStr { get { return TotalPrice.FormatPriceWithoutSymbol(); } }
        public float Discount { get; set; }
        public float TaxAmount { get; set; }
        [Ignore]
        public string DiscountStr { get { return Discount.FormatPriceWithoutSymbol(); } }
        public int DiscountType { get; set; }
        public string CustomerId { get; set; }
        public string Creator { get; set; }
        public string Notes { get; set; }
        public string Ikof { get; set; }
        public string Jikr { get; set; }
        public string OperaterCode { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string Pib { get; set; }
        public int Broj { get; set; }
        public int BrojNoCash { get; set; }
        public bool Cash { get; set; }
        public bool Stornirano { get; set; }
        public int? TableNo { get; set; }
        public bool? IsOrder { get; set; }
        public bool? IsOffLine { get; set; }
        public bool? IsCorrective { get; set; }

        public long DateFiscalized { get; set; }
        
        /// <summary>
        /// SQLiteNetExtensions relation; it is filled only when the order is loaded with child
        /// relations.
        /// </summary>
        [ManyToOne]
        public Customer Customer { get; set; }
        [OneToMany]
        public List<OrderDetail> OrderDetails { get; set; }
        [OneToMany]
        public List<OrderPayment> OrderPayments { get; set; }
        [Ignore]
        public DateTime OrderDateValue { get { return new DateTime(1970, 1, 1).AddMilliseconds(OrderDate); } }
        [Ignore]
        public DateTime DatumFiskal { get { return new DateTime(1970, 1, 1).AddMilliseconds(DateFiscalized); } }
        /// <summary>
        /// Discount is subtracted whatever the DiscountType. For example, TotalPrice 100 and
        /// Discount 15 give 85, shown as "85.00".
        /// </summary>
        [Ignore]
        public float FinalPrice { get { return TotalPrice - Discount; } }
        [Ignore]
        public string FinalPriceStr { get { return FinalPrice.FormatPriceWithoutSymbol(); } }

        /// <summary>
        /// Only Id and OrderDate are taken from the DTO; every other property keeps its current
        /// value.
        /// </summary>
        public async Task BindData(OrderDto apiDto)
        {
            Id = apiDto.Id;
            OrderDate = DateTimeHelpers.GetDate(apiDto.OrderDate);
            await Task.FromResult(true);
            
        }
    }
}
