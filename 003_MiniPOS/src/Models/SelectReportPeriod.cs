/*
 * Describes a report period as a period type with a from date and a to date.
 */
namespace MiniPOS.Models
{
    public class SelectReportPeriod
    {
        public PeriodType PeriodType { get; set; }
        public System.DateTime FromDate { get; set; }
        public System.DateTime ToDate { get; set; }

    }
}
