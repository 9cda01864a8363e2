/*
 * Marks a unit as SourceUnit or DestUnit; SourceUnit is the zero default.
 */
namespace DataModel.Enums
{
    public enum UnitSourceType
    {
        SourceUnit = 0,
        DestUnit = 1
    }
}
