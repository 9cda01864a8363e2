/*
 * Plain pair of a code and a name, both strings.
 */
namespace DataModel
{
    public class SelectItem
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
