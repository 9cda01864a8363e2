/*
 * Holds the plain data types that carry results out of the fiscalization service, plus the inputs
 * and settings that configure it. FiscalBillOutput and CancelBillOutput report success through a
 * flag beside the Ikof and Jikr values, or failure through ErrorCode and ErrorMessage.
 * FiscalSettings describes one registered device with its software codes, and RegisterTcrInput
 * carries the same kind of codes in. PoreziRek is fixed once constructed.
 */
using System;
using System.Collections.Generic;
using Fiskalizacija.Efi;

namespace Fiskalizacija.Models
{
    public class FiscalBillOutput
    {
        public bool Fiskalized { get; set; }
        public bool OffLine { get; set; }
        public string Ikof { get; set; }
        public string Jikr { get; set; }
        public string QrCode { get; set; }
        public string InvNum { get; set; }
        public int InvOrdNum { get; set; }
        public DateTime Date { get; set; }
        public DateTime? OrderDate { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal TaxAmount { get; set; }
        public string BusinUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string OperatorCode { get; set; }
        /// <summary>
        /// An int here, while FiskalizacijaException.Code is a string.
        /// </summary>
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class CancelBillOutput
    {
        /// <summary>
        /// The bill this cancellation result belongs to.
        /// </summary>
        public BillDto Bill { get; set; }
        public bool Fiskalized { get; set; }
        public DateTime Date { get; set; }
        public string Ikof { get; set; }
        public string Jikr { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class FiscalDepositOutput
    {
        public DateTime ChangeDateTime { get; set; }
        public string FCDC { get; set; }
        public bool Fiscalized { get; set; }
    }

    public class CashDepositDto
    {
        public string Id { get; set; }
        public string Pib { get; set; }
        public string TCRCode { get; set; }
        public DateTime ChangeDateTime { get; set; }
        public decimal Amount { get; set; }
        public string Fcdc { get; set; }
    }

    public class FiscalSettings
    {
        /// <summary>
        /// Leaves every value at its default, to be filled through the property setters.
        /// </summary>
        public FiscalSettings() { }

        /// <summary>
        /// Fills only the unit, operator, TcrCode and Pib values; the software codes come from
        /// SetSoftware.
        /// </summary>
        public FiscalSettings(string businessUnitCode, string operaterCode, string tcrCode, string pib)
        {
            BusinessUnitCode = businessUnitCode;
            OperaterCode = operaterCode;
            TcrCode = tcrCode;
            Pib = pib;
        }

        public string Pib { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string OperaterCode { get; set; }
        public string SoftwareCode { get; set; }
        public string SoftwarePrCode { get; set; }
        public string SoftwareMaintCode { get; set; }
        public string Kasa { get; set; }
        public string Objekat { get; set; }
        public string Description { get; set; }
        public decimal DepositDefault { get; set; }
        /// <summary>
        /// Demo and IsNotVatPayer are nullable, so null means not stated, which is distinct from
        /// false.
        /// </summary>
        public bool? Demo { get; set; }
        public bool? IsNotVatPayer { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Sets the three software codes in one call.
        /// </summary>
        public void SetSoftware(string softwareCode, string softwarePrCode, string softwareMaintCode)
        {
            SoftwareCode = softwareCode;
            SoftwarePrCode = softwarePrCode;
            SoftwareMaintCode = softwareMaintCode;
        }
    }

    public class Sertifikat
    {
        public string Pib { get; set; }
        public bool Stamp { get; set; }
        public string FileName { get; set; }
        public string Base64 { get; set; }
        public string Password { get; set; }
        public string Thumbprint { get; set; }
    }

    public class FiscalOptions
    {
        /// <summary>
        /// Default rates in percent. Each FiscalOptions object gets its own list, so changing one
        /// leaves the others alone.
        /// </summary>
        public List<decimal> TaxRates { get; set; } = new List<decimal> { 0m, 7m, 21m };

        /// <summary>
        /// The address pinged to tell whether the device is online; when empty, the host of
        /// the tax service.
        /// </summary>
        public string InternetProbeAddress { get; set; }
    }

    public class RegisterTcrInput
    {
        public string Pib { get; set; }
        public string BusinessUnitCode { get; set; }
        public string InternalCode { get; set; }
        public string Description { get; set; }
        public string SoftwareCode { get; set; }
        public string SoftwareMaintCode { get; set; }
        public string SoftwarePrCode { get; set; }
        public decimal DepositDefault { get; set; }
        /// <summary>
        /// RegisterTcrInput carries the same software codes, DepositDefault, Demo and IsNotVatPayer
        /// values that FiscalSettings holds.
        /// </summary>
        public bool? Demo { get; set; }
        public bool StampCertificate { get; set; }
        public bool? IsNotVatPayer { get; set; }
    }

    /// <summary>
    /// One VAT group of an invoice: rate (or exemption), total, VAT and base, number of items.
    /// </summary>
    public class PoreziRek
    {
        /// <summary>
        /// EX is kept only when exSpecified is true: PoreziRek(21, someEx, false, ...) stores EX as
        /// null whatever ex holds.
        /// </summary>
        public PoreziRek(decimal vr, ExemptFromVATSType? ex, bool exSpecified, decimal ukupno, decimal iznosPdv, decimal osnovica, int brojStavki)
        {
            VR = vr;
            EX = exSpecified ? ex : null;
            Ukupno = ukupno;
            IznosPdv = iznosPdv;
            Osnovica = osnovica;
            BrojStavki = brojStavki;
        }

        /// <summary>
        /// All six values are get-only, so a group cannot change after construction.
        /// </summary>
        public decimal VR { get; }
        public ExemptFromVATSType? EX { get; }
        public decimal Ukupno { get; }
        public decimal IznosPdv { get; }
        public decimal Osnovica { get; }
        public int BrojStavki { get; }
    }
}
