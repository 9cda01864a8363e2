namespace MiniPOS.Models
{
    /// <summary>
    /// One day's revenue in the report chart; Day is "dd/MM".
    /// </summary>
    public class ReportItem
    {
        public string Day { get; set; }
        public float Revenue { get; set; }
    }
}
