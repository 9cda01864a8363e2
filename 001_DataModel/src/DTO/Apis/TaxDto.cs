/*
 * A named tax with its rate as a non-nullable decimal and a Tarifa string.
 */
namespace DataModel.DTO.Apis
{
    public class TaxDto : AuditableEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal TaxRate { get; set; }
        public string Tarifa { get; set; }
        public bool NeedUpdateBack { get; set; }
    }
}
