namespace DataModel
{
    /// <summary>
    /// Discount chosen in the popup: an amount or a percentage of TotalMoney.
    /// </summary>
    public class PopupDiscountInfo
    {
        public DiscountType DiscountType { get; set; }
        public float DiscountAmount { get; set; }
        public float Percentage { get; set; }
        public float TotalMoney { get; set; }
    }
}
