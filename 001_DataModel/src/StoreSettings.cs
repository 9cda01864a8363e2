/*
 * Plain models kept as JSON settings: the store with its company, tax and register codes;
 * application switches; and the receipt printer's connection, paper and header texts. A product
 * search filter and a stock balance row sit beside them. None has logic, so each field's effect
 * lies in the code that reads it.
 */
namespace DataModel
{
    /// <summary>
    /// The company, the store and its register (Setting of type Store, as JSON).
    /// </summary>
    public class StoreSettings
    {
        public string TaxNumber { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string InternalCode { get; set; }
        public string OperaterCode { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyTown { get; set; }
        public string StoreName { get; set; }
        public string StoreAddress { get; set; }
        public string StoreOwner { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Password { get; set; }
        public bool SavePassWord { get; set; }
        public bool Demo { get; set; }
        /// <summary>
        /// Nullable, so "not set" stays apart from false.
        /// </summary>
        public bool? IsNotVatPayer { get; set; }
        public decimal DepositDefault { get; set; }
        public float VAT { get; set; }
    }

    /// <summary>
    /// Setting of type Application, as JSON.
    /// </summary>
    public class ApplicationSettings
    {
        public bool IsPreventSellWhenNegative { get; set; }
        public bool IsDisplayStockBalanceQty { get; set; }
        public bool IsEnableStaffCannotAdjustSalePrice { get; set; }
        public bool IsEnableDisplayProductImage { get; set; }
        public string EfiTaxProductionServer { get; set; }
    }

    /// <summary>
    /// Setting of type Printer, as JSON.
    /// </summary>
    public class PrinterSettings
    {
        /// <summary>
        /// Picks among Bluetooth (0), Network (1) and SerialPort (2) from Enums.ConnectionType.
        /// </summary>
        public Enums.ConnectionType ConnectionType { get; set; }
        public string DefaultDevice { get; set; }
        public string IpAddress { get; set; }
        /// <summary>
        /// Held as text; whatever opens a network connection has to turn it into a port number
        /// itself.
        /// </summary>
        public string Port { get; set; }
        public PaperSize PaperSize { get; set; }
        public bool IsEnableAutoCutPaper { get; set; }
        public bool IsEnablePrintCopy { get; set; }
        public bool IsEnableConfirmBeforePrint { get; set; }
        public string SaleOrderHeader { get; set; }
        public string SaleOrderFooter { get; set; }
        public string PurchaseOrderHeader { get; set; }
    }

    public enum PaperSize
    {
        V1 = 0,
        V2 = 1
    }

    /// <summary>
    /// All three filters are strings, the category and unit ids included.
    /// </summary>
    public class SearchProductInput
    {
        public string ProductName { get; set; }
        public string CategoryId { get; set; }
        public string UnitId { get; set; }
    }

    /// <summary>
    /// Ties a float quantity to a product id and a unit id, all ids kept as strings, with an
    /// Enums.UpdateType value beside it.
    /// </summary>
    public class StockBalanceItem
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string UnitId { get; set; }
        public float Quantity { get; set; }
        public Enums.UpdateType UpdateType { get; set; }
    }
}
