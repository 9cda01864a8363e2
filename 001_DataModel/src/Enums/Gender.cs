/*
 * None comes first and is implicitly 0, so it is the default value.
 */
namespace DataModel.Enums
{
    public enum Gender
    {
        None,
        Female,
        Male
    }
}
