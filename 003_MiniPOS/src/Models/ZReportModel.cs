using System.Collections.Generic;

namespace MiniPOS.Models
{
    /// <summary>
    /// The Z report as the report screen shows it: totals, sold products, discounts, payments and
    /// taxes.
    /// </summary>
    public class ZReportModel
    {
        public decimal TotalSales { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalNetSales { get; set; }
        public List<SaleProductReport> SaleProducts { get; set; }
        public DiscountReport DiscountReport { get; set; }
        public List<PaymentReport> PaymentReports { get; set; }
        public List<TaxReport> TaxReports { get; set; }
    }
}
