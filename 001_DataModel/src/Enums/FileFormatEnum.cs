/*
 * Image format choice, PNG or JPEG, with PNG as the zero default.
 */
namespace DataModel.Enums
{
    public enum FileFormatEnum
    {
        PNG = 0,
        JPEG = 1
    }
}
