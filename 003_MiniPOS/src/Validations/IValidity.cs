/*
 * Declares a settable IsValid flag for objects that report their validation state.
 */
namespace MiniPOS.Validations
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
