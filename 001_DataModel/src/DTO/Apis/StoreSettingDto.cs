/*
 * Store and company settings: identity, contact data, registration codes, a default deposit amount
 * and flags.
 */
using System;

namespace DataModel.DTO.Apis
{
    public class StoreSettingDto
    {
        public string CompanyName { get; set; }

        public string CompanyAddress { get; set; }
        public string CompanyTown { get; set; }
        public string StoreName { get; set; }
        public string StoreOwner { get; set; }
        public string StoreAddress { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string TaxNumber { get; set; }
        public string BusinessUnitCode { get; set; }
        public string TcrCode { get; set; }
        public string InternalCode { get; set; }
        public string SoftwareCode { get; set; }
        public decimal DepositDefault { get; set; }
        public string OperaterCode { get; set; }
        public bool Demo { get; set; }

        /// <summary>
        /// Nullable, so an unset value is distinct from false.
        /// </summary>
        public bool? IsNotVatPayer { get; set; }

        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// Computed from three fields, so it is read-only. For example, StoreName "Main",
        /// InternalCode "01" and TcrCode "ab12" give "Main - 01 - ab12", and a null part shows as
        /// empty text.
        /// </summary>
        public string Description => $"{StoreName} - {InternalCode} - {TcrCode}";
    }
}
