// The print model of the receipt printer library: what the app hands to the EscPos reports.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataModel.DTO;
using DataModel.Enums;

namespace DataModel
{
    /// <summary>
    /// Printer settings, kept as JSON in the printer setting row.
    /// </summary>
    public class PrinterSettings
    {
        public ConnectionType ConnectionType { get; set; }
        public string IpAddress { get; set; }
        public string Port { get; set; }
        public string DefaultDevice { get; set; }
        public PaperSize PaperSize { get; set; }
        public bool IsEnableAutoCutPaper { get; set; }
        public bool IsEnablePrintCopy { get; set; }
        public bool IsEnableConfirmBeforePrint { get; set; }
        public string SaleOrderHeader { get; set; }
        public string SaleOrderFooter { get; set; }
        public string PurchaseOrderHeader { get; set; }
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
    /// A bill as printed: the fiscal receipt of a sale, or a purchase receipt (no fiscal fields).
    /// </summary>
    public class BillInfo
    {
        public List<ProductInSaleOrderDto> Products { get; set; }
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
        public int InvOrdNum { get; set; }
        public string SoftwareCode { get; set; }
        public List<PayInfo> PayInfos { get; set; }
        public BuyerInfo BuyerInfo { get; set; }
    }

    /// <summary>
    /// Cash deposit or withdrawal slip; Operation is a CashDepositOperationType value.
    /// </summary>
    public class DepositDto
    {
        public decimal Amount { get; set; }
        public string Fcdc { get; set; }
        public DateTime ChangeDateTime { get; set; }
        public string OperaterCode { get; set; }
        public string OperaterName { get; set; }
        public int Operation { get; set; }
        public string Pib { get; set; }
        public string TCRCode { get; set; }
        public ShopInfo ShopInfo { get; set; }
    }

    public class TaxReport
    {
        public string TaxName { get; set; }
        public decimal TaxRate { get; set; }
        public decimal TaxBase { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal Total { get; set; }
    }

    public class PaymentReport
    {
        public string Payment { get; set; }
        public int? PaymentInt { get; set; }
        public decimal Amount { get; set; }
        public bool Cash { get; set; }
    }

    /// <summary>
    /// Daily (Z), X or periodic report as printed.
    /// </summary>
    public class ZReport
    {
        public string Title { get; set; }
        public TaxReportEnum ReportType { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
        public ShopInfo ShopInfo { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ReportDate { get; set; }
        public string OperaterCode { get; set; }
        public string OperaterName { get; set; }
        public decimal TotalSales { get; set; }
        public decimal TotalNetSales { get; set; }
        public decimal Tax { get; set; }
        public List<TaxReport> TaxReport { get; set; }
        public List<PaymentReport> Payments { get; set; }
        public int? OrderCount { get; set; }
        public decimal? OrderTotal { get; set; }
        public decimal? OrderTax { get; set; }
        public int? CorectiveCount { get; set; }
        public decimal? CorectiveTotal { get; set; }
        public decimal? CorectiveTax { get; set; }
        public int? OffLineCount { get; set; }
        public decimal? OffLineTotal { get; set; }
        public decimal? OffLineTax { get; set; }
        public decimal Deposit { get; set; }
        public decimal Withdraw { get; set; }
        public int Closure { get; set; }
    }

    /// <summary>
    /// What every printer (network, serial, Bluetooth) can do for a deposit slip.
    /// </summary>
    public interface IPrinterAbstract
    {
        void Init(PrinterSettings printerSettings);
        Task<bool> Deposit(DepositDto depositDto);
    }
}

namespace DataModel.DTO
{
    public class ProductInSaleOrderDto
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string UnitId { get; set; }
        public string UnitName { get; set; }
        public float Quantity { get; set; }
        public float Price { get; set; }
        public float Discount { get; set; }
        public string TaxId { get; set; }
        public string TaxName { get; set; }
        public float TaxRate { get; set; }
    }
}

namespace DataModel.Enums
{
    public enum PaperSize
    {
        V1, // 576 dots
        V2  // 832 dots
    }

    /// <summary>
    /// The screens name the same three media differently; the aliases keep one saved value routed
    /// alike everywhere. Everything that is neither network nor serial prints over Bluetooth.
    /// </summary>
    public enum ConnectionType
    {
        Bluetooth = 0,
        Network = 1, Lan = 1, Ethernet = 1,
        SerialPort = 2, Usb = 2, UsbPort = 2
    }

    public enum TaxReportEnum
    {
        Daily,
        Weekly,
        Yearly
    }

    /// <summary>
    /// Numbered as the stored OrderPayment.PaymentType (PaymentMethodType).
    /// </summary>
    public enum PaymentMethodEnum
    {
        Cash = 0,
        Card = 1,
        BusinessCard = 2,
        Voucher = 3,
        Company = 4,
        Order = 5,
        Advance = 6,
        Transaction = 7,
        Factoring = 8,
        Other = 9,
        OtherCash = 10
    }
}
