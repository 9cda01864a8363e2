namespace MiniPOS
{
    /// <summary>
    /// Sent with SaleOrderItemsChanged and PurchaseOrderItemsChanged: the order's totals, or
    /// IsCancel when the order was dropped.
    /// </summary>
    public class FooterSummary
    {
        public bool IsCancel { get; set; }
        public float TotalQuantity { get; set; }
        public float TotalPrice { get; set; }
    }
}
