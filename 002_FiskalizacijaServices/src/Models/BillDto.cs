/*
 * Models a bill as the POS hands it to the fiscalization service, together with its lines,
 * payments, approvals, references, seller, buyer and corrective link. The bill also derives two
 * values of its own. QrCode reads Demo, which changes only through SetDemo, to pick the test or
 * production base. GetTotals recomputes the gross and VAT amounts from the lines rather than
 * reading TotalPrice or TaxAmount, so both results follow the current lines and the PriceWithVAT
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fiskalizacija.Efi;

namespace Fiskalizacija.Models
{
    public class BillDto
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string OrderNo { get; set; }
        public string InvNum { get; set; }
        public int InvOrdNum { get; set; }
        public int Broj { get; set; }
        public long OrderStatusId { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? DatumFiskal { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public string Notes { get; set; }
        public string TaxPeriod { get; set; }
        public bool CashInvoice { get; set; }
        public bool PriceWithVAT { get; set; }
        public string Pib { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string SoftwareCode { get; set; }
        public string OperaterCode { get; set; }
        public string Objekat { get; set; }
        public string Dokument { get; set; }
        public int? TableNo { get; set; }
        public string Ikof { get; set; }
        public string Jikr { get; set; }
        public string IkofRefOrigin { get; set; }
        public bool IsOffLine { get; set; }
        public bool IsVoid { get; set; }
        public int? DelivType { get; set; }
        public SellerDto Seller { get; set; }
        public BuyerDto Buyer { get; set; }
        public CorrectiveInvoiceDto CorrectiveInvoice { get; set; }
        /// <summary>
        /// These four lists start empty, so lines can be added at once; SumInvoiceRefs has no
        /// initializer and stays null until assigned.
        /// </summary>
        public List<BillLineDto> BillLines { get; set; } = new List<BillLineDto>();
        public List<BillPaymentDto> BillPayments { get; set; } = new List<BillPaymentDto>();
        public List<BillApprovalDto> BillApprovals { get; set; } = new List<BillApprovalDto>();
        public List<IicRefDto> IIcRefs { get; set; } = new List<IicRefDto>();
        public List<SumInvoiceRefDto> SumInvoiceRefs { get; set; }

        /// <summary>
        /// Only SetDemo changes Demo, and QrCode reads it to choose the test or production base
        /// address.
        /// </summary>
        public bool Demo { get; private set; }

        public void SetDemo(bool demo) => Demo = demo;

        /// <summary>
        /// The verification link of the receipt's QR code, built from the bill as it is now.
        /// </summary>
        public string QrCode => $"{(Demo ? Fiscalization.QR_URL_TEST : Fiscalization.QR_URL_PRODUCTION)}?iic={Ikof}&tin={Pib}" +
            $"&crtd={Fiscalization.Datum(OrderDate)}&ord={InvOrdNum}&bu={BusinessUnitCode}&cr={TcrCode}&sw={SoftwareCode}&prc={Fiscalization.Iznos(TotalPrice)}";

        /// <summary>
        /// Gross total of the lines: prices with VAT are summed as they are, net prices get their
        /// rate added.
        /// </summary>
        public BillTotals GetTotals()
        {
            // Both sums stay unrounded across the lines and are rounded only once, at the end.
            var total = 0m;
            var tax = 0m;
            // A null BillLines yields zero totals rather than an exception.
            foreach (var line in BillLines ?? new List<BillLineDto>())
            {
                // Discount is a percent: price 10, quantity 3 and discount 10 give 10 × 3 × 0.9 =
                // 27.
                var value = line.Price * line.Quantity * (1 - line.Discount / 100);
                // With PriceWithVAT false and TaxRate 21, those 27 become 27 × 1.21 = 32.67; with
                // it true they stay 27.
                var gross = PriceWithVAT ? value : value * (1 + line.TaxRate / 100);
                total += gross;
                // VAT is taken back out of the gross amount: 32.67 − 32.67 / 1.21 = 32.67 − 27 =
                // 5.67.
                tax += gross - gross / (1 + line.TaxRate / 100);
            }
            // decimal.Round rounds halves to even. TotalWithoutVat is rounded from the unrounded
            // sums, so it can differ by a cent from Total minus TaxAmount.
            return new BillTotals { Total = decimal.Round(total, 2), TaxAmount = decimal.Round(tax, 2), TotalWithoutVat = decimal.Round(total - tax, 2) };
        }
    }

    /// <summary>
    /// What GetTotals returns, each amount rounded to two decimals.
    /// </summary>
    public class BillTotals
    {
        public decimal Total { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TotalWithoutVat { get; set; }
    }

    public class BillLineDto
    {
        public string OrderId { get; set; }
        public string ProductId { get; set; }
        public string UnitId { get; set; }
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        public string UnitName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// A percent; GetTotals divides it by 100.
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// A percent, e.g. 21; GetTotals divides it by 100.
        /// </summary>
        public decimal TaxRate { get; set; }
        public string TaxId { get; set; }
    }

    public class BillPaymentDto
    {
        public string OrderId { get; set; }
        public PaymentFiskMethodType PaymentType { get; set; }
        public decimal Amount { get; set; }
    }

    public class BillApprovalDto
    {
        public decimal VATRate { get; set; }
        public decimal VATAmt { get; set; }
        public decimal TotalAmt { get; set; }
        public decimal DiscountAmt { get; set; }
        public decimal ReturnAmt { get; set; }
    }

    public class IicRefDto
    {
        public string IIC { get; set; }
        public DateTime IssueDateTime { get; set; }
        public decimal Amount { get; set; }
    }

    public class SumInvoiceRefDto
    {
        public string Ikof { get; set; }
        public DateTime IssueDateTime { get; set; }
        public decimal TotalPrice { get; set; }
    }

    public class BuyerDto
    {
        public string Pib { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
        /// <summary>
        /// A buyer counts as MNE until Country is set.
        /// </summary>
        public CountryCodeSType Country { get; set; } = CountryCodeSType.MNE;
        public string TIC { get; set; }
    }

    public class SellerDto
    {
        public string Pib { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
    }

    public class CorrectiveInvoiceDto
    {
        public string IkofRef { get; set; }
        public DateTime IssueDateTime { get; set; }
        public CorrectiveInvoiceType Type { get; set; }
    }

    public enum CorrectiveInvoiceType { CORRECTIVE = 0, ERROR_CORRECTIVE = 1 }

    /// <summary>
    /// Same numbers as DataModel.Enums.PaymentMethodType.
    /// </summary>
    public enum PaymentFiskMethodType
    {
        /// <summary>
        /// Members carry explicit numbers, so a stored value keeps its meaning even if members are
        /// reordered.
        /// </summary>
        BANKNOTE = 0, CARD = 1, BUSINESSCARD = 2, SVOUCHER = 3, COMPANY = 4, ORDER = 5, ADVANCE = 6, ACCOUNT = 7, FACTORING = 8, OTHER = 9, OTHERCASH = 10
    }
}
