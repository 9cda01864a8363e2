/*
 * Reply for one invoice. It holds the invoice number and ordinal, Ikof and Jikr codes, date,
 * operator, business unit and TCR codes, QR code, total and tax, and also the Fiskalized flag,
 * error details and an OffLine flag.
 */
using System;

namespace DataModel.DTO.Apis
{
    public class FiskalizacijaRacunaResponse
    {
        public string InvNum { get; set; }
        public int InvOrdNum { get; set; }
        public string Ikof { get; set; }
        public string Jikr { get; set; }
        public DateTime Date { get; set; }
        public string OperatorCode { get; set; }
        public string BusinUnitCode { get; set; }
        public string QrCode { get; set; }
        public string TcrCode { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal TaxAmount { get; set; }

        public bool Fiskalized { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// A plain int, so it reads 0 when never assigned. Read it together with Fiskalized.
        /// </summary>
        public int ErrorCode { get; set; }

        public bool OffLine { get; set; }

    }
}
