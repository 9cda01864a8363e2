/*
 * Carries a report period together with the sale orders and purchase orders to summarize for it.
 */
using MiniPOS.Entity;
using System.Collections.Generic;

namespace MiniPOS.Models
{
    public class ReportSummaryRequest
    {
        public SelectReportPeriod ReportPeriod { get; set; }
        public List<Order> Orders { get; set; }
        public List<PurchaseOrder> PurchaseOrders { get; set; }
    }
}
