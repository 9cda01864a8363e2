/*
 * Declares a rule that checks a value of type T and exposes a settable message.
 */
namespace MiniPOS.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
