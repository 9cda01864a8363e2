/*
 * Category record that inherits the audit fields and adds a name, a description and a
 * NeedUpdateBack flag.
 */
using DataModel.Enums;

namespace DataModel.DTO.Apis
{
    public class CategoryDto : AuditableEntity
    {
        public bool NeedUpdateBack { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
