/*
 * Pairs a report period with a single order for a report request.
 */
using MiniPOS.Entity;

namespace MiniPOS.Models
{
    public class OrderReportParameter
    {
        public SelectReportPeriod ReportPeriod { get; set; }
        public Order Order { get; set; }
    }
}
