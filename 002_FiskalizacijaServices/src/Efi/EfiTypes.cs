/*
 * Plain classes for the tax service's requests and replies. Fiscalization writes each request
 * property as an XML attribute and builds the three response classes from the reply. A value that
 * has a sibling bool ending in Specified is written only when that bool is true. Enum values go
 * out as their member names, so renaming a member changes the text sent;
 * PaymentMethodTypeSType.OTHERCASH is the one name rewritten, as OTHER-CASH.
 */
using System;

namespace Fiskalizacija.Efi
{
    /// <summary>
    /// Filled by Fiscalization.ParseResponse from a fault's code, requestUUID and responseUUID
    /// elements, and thrown only when the code parses as an int.
    /// </summary>
    public class FaultDetail
    {
        public int Code { get; set; }
        public string RequestUUID { get; set; }
        public string ResponseUUID { get; set; }
    }

    public class ResponseHeaderType
    {
        public string UUID { get; set; }
        public string RequestUUID { get; set; }
        /// <summary>
        /// The reply's time cut to whole seconds, or the local time of parsing when the attribute
        /// is missing or unreadable.
        /// </summary>
        public DateTime SendDateTime { get; set; }
    }

    public class RegisterInvoiceResponse
    {
        public ResponseHeaderType Header { get; set; }
        /// <summary>
        /// The text of the reply's first element named FIC, or null when there is none.
        /// </summary>
        public string FIC { get; set; }
    }

    public class RegisterCashDepositResponse
    {
        public ResponseHeaderType Header { get; set; }
        public string FCDC { get; set; }
    }

    public class RegisterTCRResponse
    {
        public ResponseHeaderType Header { get; set; }
        public string TCRCode { get; set; }
    }

    public class InvoiceType
    {
        public InvoiceTSType InvType { get; set; }
        public InvoiceSType TypeOfInv { get; set; }
        /// <summary>
        /// Enters both the IssueDateTime attribute and the signed IIC text, so changing it after
        /// GenerateZki leaves the IIC built from the old time.
        /// </summary>
        public DateTime IssueDateTime { get; set; }
        public string InvNum { get; set; }
        /// <summary>
        /// Written in invariant digits and joined into the IIC text, like TCRCode, BusinUnitCode,
        /// SoftCode and TotPrice.
        /// </summary>
        public int InvOrdNum { get; set; }
        public string TCRCode { get; set; }
        public bool IsIssuerInVAT { get; set; }
        public decimal TaxFreeAmt { get; set; }
        /// <summary>
        /// TaxFreeAmt is written only when this is true; TotVATAmtSpecified and
        /// PayDeadlineSpecified guard their values the same way.
        /// </summary>
        public bool TaxFreeAmtSpecified { get; set; }
        public decimal TotPriceWoVAT { get; set; }
        public decimal TotVATAmt { get; set; }
        public bool TotVATAmtSpecified { get; set; }
        public decimal TotPrice { get; set; }
        public string OperatorCode { get; set; }
        public string BusinUnitCode { get; set; }
        public string SoftCode { get; set; }
        /// <summary>
        /// When empty or whitespace, SendInvoiceAsync fills it and IICSignature through GenerateZki
        /// before signing; a value already set is sent as it is.
        /// </summary>
        public string IIC { get; set; }
        public string IICSignature { get; set; }
        public bool IsReverseCharge { get; set; }
        public DateTime PayDeadline { get; set; }
        public bool PayDeadlineSpecified { get; set; }
        public string TaxPeriod { get; set; }
        public string Note { get; set; }
        public CorrectiveInvType CorrectiveInv { get; set; }
        /// <summary>
        /// Null sends an empty PayMethods element, which is written for every invoice.
        /// </summary>
        public PayMethodType[] PayMethods { get; set; }
        public SellerType Seller { get; set; }
        public BuyerType Buyer { get; set; }
        /// <summary>
        /// Items, SameTaxes, Approvals and IICRefs are left out entirely when null or empty.
        /// </summary>
        public InvoiceItemType[] Items { get; set; }
        public SameTaxType[] SameTaxes { get; set; }
        public ApprovalType[] Approvals { get; set; }
        public IICRefType[] IICRefs { get; set; }
    }

    /// <summary>
    /// Item amounts go out rounded to four decimals with at least two (5 becomes 5.00, 1.23456
    /// becomes 1.2346). Q goes out with up to three decimals, so 2.5 stays 2.5.
    /// </summary>
    public class InvoiceItemType
    {
        public string N { get; set; }
        public string C { get; set; }
        public string U { get; set; }
        /// <summary>
        /// A double, unlike the decimal amounts beside it.
        /// </summary>
        public double Q { get; set; }
        public decimal UPB { get; set; }
        public decimal UPA { get; set; }
        public decimal R { get; set; }
        public bool RSpecified { get; set; }
        public bool RR { get; set; }
        public bool RRSpecified { get; set; }
        public decimal PB { get; set; }
        public decimal VR { get; set; }
        public bool VRSpecified { get; set; }
        public decimal VA { get; set; }
        public bool VASpecified { get; set; }
        public bool IN { get; set; }
        public bool INSpecified { get; set; }
        public decimal PA { get; set; }
        public ExemptFromVATSType EX { get; set; }
        public bool EXSpecified { get; set; }
    }

    public class ApprovalType
    {
        public decimal DiscountAmt { get; set; }
        public bool DiscountAmtSpecified { get; set; }
        public decimal ReturnAmt { get; set; }
        public bool ReturnAmtSpecified { get; set; }
        public decimal VATRate { get; set; }
        public bool VATRateSpecified { get; set; }
        public decimal VATAmt { get; set; }
        public bool VATAmtSpecified { get; set; }
        /// <summary>
        /// The only Approval value written without a flag; every Approval value goes out with two
        /// decimals.
        /// </summary>
        public decimal TotalAmt { get; set; }
    }

    public class SameTaxType
    {
        public int NumOfItems { get; set; }
        public decimal PriceBefVAT { get; set; }
        /// <summary>
        /// Written with two decimals, while PriceBefVAT and VATAmt get four.
        /// </summary>
        public decimal VATRate { get; set; }
        public bool VATRateSpecified { get; set; }
        public ExemptFromVATSType ExemptFromVAT { get; set; }
        public bool ExemptFromVATSpecified { get; set; }
        public decimal VATAmt { get; set; }
        public bool VATAmtSpecified { get; set; }
    }

    public class SellerType
    {
        public IDTypeSType IDType { get; set; }
        /// <summary>
        /// Joined first into the IIC text; with no Seller, GenerateZki joins an empty field there.
        /// </summary>
        public string IDNum { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
    }

    public class BuyerType
    {
        public IDTypeSType IDType { get; set; }
        public string IDNum { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
        /// <summary>
        /// Written only when CountrySpecified is true; MNE is the one member.
        /// </summary>
        public CountryCodeSType Country { get; set; }
        public bool CountrySpecified { get; set; }
        public string TIC { get; set; }
    }

    public class PayMethodType
    {
        public PaymentMethodTypeSType Type { get; set; }
        public decimal Amt { get; set; }
    }

    public class IICRefType
    {
        public string IIC { get; set; }
        public DateTime IssueDateTime { get; set; }
        public decimal Amount { get; set; }
    }

    public class CorrectiveInvType
    {
        public string IICRef { get; set; }
        public DateTime IssueDateTime { get; set; }
        public CorrectiveInvTypeSType Type { get; set; }
    }

    /// <summary>
    /// No field has a Specified flag, so each non-null value is written.
    /// </summary>
    public class CashDepositType
    {
        public DateTime ChangeDateTime { get; set; }
        public CashDepositOperationSType Operation { get; set; }
        public decimal CashAmt { get; set; }
        public string TCRCode { get; set; }
        public string IssuerTIN { get; set; }
    }

    public class TCRType
    {
        public string IssuerTIN { get; set; }
        public string BusinUnitCode { get; set; }
        public string TCRIntID { get; set; }
        public string SoftCode { get; set; }
        public string MaintainerCode { get; set; }
        /// <summary>
        /// ValidFrom and ValidTo go out as dates only, yyyy-MM-dd, when their flags are set.
        /// </summary>
        public DateTime ValidFrom { get; set; }
        public bool ValidFromSpecified { get; set; }
        public DateTime ValidTo { get; set; }
        public bool ValidToSpecified { get; set; }
        public TCRSType Type { get; set; }
        public bool TypeSpecified { get; set; }
        public string Value { get; set; }
    }

    public enum InvoiceSType { CASH, NONCASH }
    public enum InvoiceTSType { INVOICE, CORRECTIVE, SUMMARY, PERIODICAL, ADVANCE, CREDIT_NOTE }
    public enum IDTypeSType { TIN, ID, PASS, VAT, TAX, SOC }
    public enum CountryCodeSType { MNE }
    /// <summary>
    /// Same order as PaymentMethodEnum, member for member; OTHERCASH is sent as OTHER-CASH.
    /// </summary>
    public enum PaymentMethodTypeSType { BANKNOTE, CARD, BUSINESSCARD, SVOUCHER, COMPANY, ORDER, ADVANCE, ACCOUNT, FACTORING, OTHER, OTHERCASH }
    public enum CorrectiveInvTypeSType { CORRECTIVE, ERROR_CORRECTIVE }
    public enum ExemptFromVATSType { VAT_CL3, VAT_CL4, VAT_CL14, VAT_CL15, VAT_CL17, VAT_CL20, VAT_CL26, VAT_CL27, VAT_CL28, VAT_CL29, VAT_CL30, VAT_CL44 }

    /// <summary>
    /// Numbered from 1, because an offline bill reports the negated value as its error code.
    /// S is no value of the service: a send with S goes as a late delivery (NOINTERNET) only
    /// when the invoice is more than two minutes old, else as an ordinary one.
    /// </summary>
    public enum SubseqDelivTypeSType { NOINTERNET = 1, BOUNDBOOK = 2, SERVICE = 3, TECHNICALERROR = 4, BUSINESSNEEDS = 5, S = 6 }

    public enum CashDepositOperationSType { INITIAL, WITHDRAW }
    public enum TCRSType { REGULAR, VENDING }
}
