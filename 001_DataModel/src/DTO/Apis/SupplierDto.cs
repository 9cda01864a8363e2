/*
 * Supplier record holding its name, code, contact data, tax identifiers and free-text notes in
 * Descriptions.
 */
namespace DataModel.DTO.Apis
{
    public class SupplierDto : AuditableEntity
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string PhoneNumber { get; set; }
        public string PdvBroj { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string TaxNumber { get; set; }

        public string Descriptions { get; set; }

        /// <summary>
        /// Nullable, so null means the flag was never set, which is distinct from false.
        /// </summary>
        public bool? IsDefault { get; set; }

        public bool NeedUpdateBack { get; set; }
    }
}
