/*
 * Holds the data that a sale receipt and a daily, weekly or yearly report are printed from. For a
 * receipt that is its lines, payments, shop, buyer and register codes; for a report it is the
 * totals with their tax and payment rows. Both carry a ShopInfo and a PrinterSettings object. The
 * classes have no logic. Sale lines and the money shown on a receipt are float, while payments and
 * report totals are decimal.
 */
using System;
using System.Collections.Generic;
using DataModel.DTO;

namespace DataModel
{
    /// <summary>
    /// What a printed receipt shows.
    /// </summary>
    public class BillInfo
    {
        /// <summary>
        /// Starts as an empty list, so a receipt with no lines can be looped over without a null
        /// check, unless the setter is given null.
        /// </summary>
        public List<ProductInSaleOrderDto> Products { get; set; } = new List<ProductInSaleOrderDto>();
        public float DeductMoney { get; set; }
        public float ReceivedMoney { get; set; }
        public ShopInfo ShopInfo { get; set; }
        public DateTime OrderDate { get; set; }
        public string ReceiptHeader { get; set; }
        public string ReceiptFooter { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
        public bool Duplikat { get; set; }
        public bool Demo { get; set; }
        public string OperaterCode { get; set; }
        public string OperaterName { get; set; }
        public string Jikr { get; set; }
        public string Ikof { get; set; }
        public string OrderNo { get; set; }
        /// <summary>
        /// An int like InvoiceType.InvOrdNum, the ordinal that Fiscalization.IkofTekst joins into
        /// the text signed for the IIC.
        /// </summary>
        public int InvOrdNum { get; set; }
        public string SoftwareCode { get; set; }
        /// <summary>
        /// Starts empty, like Products; each entry pairs an amount with a PaymentMethodEnum kind.
        /// </summary>
        public List<PayInfo> PayInfos { get; set; } = new List<PayInfo>();
        public BuyerInfo BuyerInfo { get; set; }
    }

    public class ShopInfo
    {
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyTown { get; set; }
        public string ShopName { get; set; }
        public string ShopAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string TaxNumber { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
    }

    public class PayInfo
    {
        /// <summary>
        /// Decimal, unlike the float money of the receipt lines, so payment sums stay exact in base
        /// ten.
        /// </summary>
        public decimal Amt { get; set; }
        public PaymentMethodEnum Type { get; set; }
    }

    public class BuyerInfo
    {
        public string Name { get; set; }
        public string Pib { get; set; }
        public string Town { get; set; }
        public string Address { get; set; }
    }

    /// <summary>
    /// The payment kinds by the numbers of Enums.PaymentMethodType; Transaction is a bank
    /// transfer.
    /// </summary>
    public enum PaymentMethodEnum
    {
        /// <summary>
        /// Holds the same eleven kinds in the same order as the service's PaymentMethodTypeSType,
        /// so each number names the matching kind there: 0 is BANKNOTE, 7 (Transaction) is ACCOUNT
        /// and 10 is OTHERCASH.
        /// </summary>
        Cash = 0, Card = 1, BusinessCard = 2, Voucher = 3, Company = 4, Order = 5, Advance = 6,
        Transaction = 7, Factoring = 8, Other = 9, OtherCash = 10
    }
}

namespace DataModel.DTO
{
    public class ProductInSaleOrderDto
    {
        public string Name { get; set; }
        public float Quantity { get; set; }
        public float Price { get; set; }
        public float Discount { get; set; }
        public float TaxRate { get; set; }
        public string TaxId { get; set; }
    }
}

namespace DataModel
{
    /// <summary>
    /// What a printed daily, weekly or yearly report shows; its tax and payment lines are the
    /// report's DTO.TaxReport and DTO.PaymentReport rows.
    /// </summary>
    public class ZReport
    {
        public string Title { get; set; }
        /// <summary>
        /// One of Daily, Weekly or Yearly (0 to 2) from Enums.TaxReportEnum.
        /// </summary>
        public Enums.TaxReportEnum ReportType { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ReportDate { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string OperaterCode { get; set; }
        public string OperaterName { get; set; }
        public ShopInfo ShopInfo { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalSales { get; set; }
        public decimal TotalNetSales { get; set; }
        public decimal Deposit { get; set; }
        public decimal Withdraw { get; set; }
        /// <summary>
        /// The count, total and tax fields of this group and the next two are nullable, so a report
        /// can keep an unset value apart from 0.
        /// </summary>
        public int? CorectiveCount { get; set; }
        public decimal? CorectiveTotal { get; set; }
        public decimal? CorectiveTax { get; set; }
        public int? OrderCount { get; set; }
        public decimal? OrderTotal { get; set; }
        public decimal? OrderTax { get; set; }
        public int? OffLineCount { get; set; }
        public decimal? OffLineTotal { get; set; }
        public decimal? OffLineTax { get; set; }
        public int Closure { get; set; }
        /// <summary>
        /// Both row lists start empty, so a report with no rows still has lists to loop over.
        /// </summary>
        public List<DTO.TaxReport> TaxReport { get; set; } = new List<DTO.TaxReport>();
        public List<DTO.PaymentReport> Payments { get; set; } = new List<DTO.PaymentReport>();
    }
}
