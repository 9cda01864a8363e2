/*
 * Describes a unit with a numeric id, a name and a description.
 */
namespace MiniPOS.Models
{
    public class UnitModel : BaseApiModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }


    }
}
