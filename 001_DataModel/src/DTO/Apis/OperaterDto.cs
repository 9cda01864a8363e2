/*
 * Operator record that extends the audit fields with operator and internal codes, name, password
 * and an optional Demo flag.
 */
using DataModel.Enums;

namespace DataModel.DTO.Apis
{
    public class OperaterDto : AuditableEntity
    {
        public string OperaterCode { get; set; }
        public string Name { get; set; }
        public string InternalCode { get; set; }
        public string Password { get; set; }
        public bool? Demo { get; set; }

    }
}
