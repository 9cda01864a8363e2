/*
 * Cash deposit operations. INITIAL is 0, so it is the enum's default value.
 */
namespace DataModel.Enums
{
    public enum CashDepositOperationType
    {
        INITIAL=0,
        WITHDRAW=1
    }
}
