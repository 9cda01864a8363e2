namespace MiniPOS.Helpers
{
    /// <summary>
    /// Values of Customer.IsDefault; DefaultValue marks the customer a new sale starts with.
    /// </summary>
    public enum CustomerIsDefaultType
    {
        DefaultValue = 1
    }
}
