namespace MiniPOS.Models
{
    /// <summary>
    /// Option is a period chosen by its own dates.
    /// </summary>
    public enum PeriodType
    {
        Today,
        Yesterday,
        LastWeek,
        LastMonth,
        ThisMonth,
        Option
    }
}
