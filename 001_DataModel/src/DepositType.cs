/*
 * Direction of a deposit. Values start at 1, so a zero value matches neither member.
 */
namespace DataModel
{
    public enum DepositType
    {
        Plus = 1,
        Minus = 2
    }
}
