/*
 * Import outcome, from FileError at zero up to Success at 3.
 */
namespace DataModel.Enums
{
    public enum ImportStatus
    {
        FileError = 0,
        InValidFile = 1,
        ValidationFail = 2,
        Success = 3
    }
}
