namespace MiniPOS.Helpers
{
    /// <summary>
    /// Values of the Deleted column.
    /// </summary>
    public enum Deleted
    {
        No = 0,
        Yes = 1
    }
}
