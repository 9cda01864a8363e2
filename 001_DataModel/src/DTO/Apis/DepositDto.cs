/*
 * Cash deposit record with a change time, operation type, amount, TCR code, Pib and FCDC. A second
 * class, FiskalizacijaDepozitResponse, holds request and response UUIDs, a change time and an
 * FCDC.
 */
using DataModel.Enums;
using System;

namespace DataModel.DTO.Apis
{
    public class DepositDto : AuditableEntity
    {
        public DateTime ChangeDateTime { get; set; }
        /// <summary>
        /// Only the CashDepositOperationType values can go here.
        /// </summary>
        public CashDepositOperationType Operation { get; set; }
        /// <summary>
        /// Decimal keeps money amounts as exact base-ten values.
        /// </summary>
        public decimal Amount { get; set; }
        public string TCRCode { get; set; }
        public string Pib { get; set; }
        public string FCDC { get; set; }

        public bool NeedUpdateBack { get; set; }
    }

    public class FiskalizacijaDepozitResponse
    {
        public string RequestUUId { get; set; }
        public string ResponseUUId { get; set; }
        public DateTime ChangeDateTime { get; set; }
        public string FCDC { get; set; }
    }
}
