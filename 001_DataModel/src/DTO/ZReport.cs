/*
 * Z report figures: net, tax and gross totals, and nullable counts and totals for corrective,
 * regular and offline orders. It also holds closure number, deposits and withdrawals, lists by
 * product, payment and tax rate, and a discount summary.
 */
using System.Collections.Generic;

namespace DataModel.DTO
{
    public class ZReport
    {
        public decimal TotalNetSales { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalSales { get; set; }
        public decimal TotalNetSalesByProduct { get; set; }
        /// <summary>
        /// Nullable, so null and zero are different values here and readers must handle null.
        /// </summary>
        public int? CorectiveCount { get; set; }
        public decimal? CorectiveTotal { get; set; }
        public decimal? CorectiveTax { get; set; }
        public int? OrderCount { get; set; }
        public decimal? OrderTotal { get; set; }
        public decimal? OrderTax { get; set; }
        public int? OffLineCount { get; set; }
        public decimal? OffLineTotal { get; set; }
        public decimal? OffLineTax { get; set; }
        public int Closure { get; set; }
        public decimal Deposit { get; set; }
        public decimal Withdraw { get; set; }
        /// <summary>
        /// These lists are not initialized, so they are null until assigned.
        /// </summary>
        public List<SaleProductReport> SaleProducts { get; set; }

        public List<PaymentReport> Payments { get; set; }

        public List<TaxReport> TaxReport { get; set; }

        /// <summary>
        /// Initialized, so a newly built report has a non-null discount summary even with no
        /// discounts.
        /// </summary>
        public DiscountReport DiscountReport { get; set; } = new DiscountReport();
    }

    public class SaleProductReport
    {
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal TotalPrice { get; set; }
    }

    public class PaymentReport
    {
        public string Payment { get; set; }
        public int? PaymentInt { get; set; }
        public decimal Amount { get; set; }
        public bool Cash { get; set; }
    }

    public class TaxReport
    {
        public string TaxName { get; set; }
        public decimal TaxRate { get; set; }
        public decimal TaxBase { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// The Total setter keeps HasDiscount in step: 12.50 makes it true, and 0 or a negative value
    /// makes it false.
    /// </summary>
    public class DiscountReport
    {
        private decimal _total;

        public decimal Quantity { get; set; }
        public decimal Total 
        {
            get { return _total; }
            set
            {
                _total = value;
                HasDiscount = value > 0;
            }
        }
        /// <summary>
        /// Also has a public setter. A direct write stays until Total is assigned again.
        /// </summary>
        public bool HasDiscount { get; set; }
    }
}
