/*
 * A unit referenced by products and order lines, with a name and description.
 */
namespace DataModel.DTO.Apis
{
    public class UnitDto : AuditableEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public bool NeedUpdateBack { get; set; }
    }
}
