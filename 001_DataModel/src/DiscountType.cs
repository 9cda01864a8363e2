/*
 * Discount is Cash or Percentage; members start at 1, so 0 matches neither.
 */
namespace DataModel
{
    public enum DiscountType
    {
        Cash = 1,
        Percentage = 2
    }
}
