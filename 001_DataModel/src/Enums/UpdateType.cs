/*
 * Update direction, Increase or Descrease; Increase is the zero default.
 */
namespace DataModel.Enums
{
    public enum UpdateType
    {
        Increase = 0,
        Descrease = 1
    }
}
