/*
 * Customer record that extends the audit fields with contact, address and tax details, optional
 * organization unit and customer type ids, an optional discount rate and a NeedUpdateBack flag.
 */
using DataModel.Enums;

namespace DataModel.DTO.Apis
{
    public class CustomerDto : AuditableEntity
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string PhoneNumber { get; set; }
        public string PdvBroj { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
        public string TaxNumber { get; set; }
        public string Descriptions { get; set; }
        /// <summary>
        /// These four are nullable, so an unset value stays separate from false or zero.
        /// </summary>
        public bool? IsDefault { get; set; }
        public int? OrganizationUnitId { get; set; }
        public int? CustomerTypeId { get; set; }
        public int? DiscountRate { get; set; }
        public bool NeedUpdateBack { get; set; }
    }
}
