/*
 * A value passes when it is non-null with a non-empty ToString; whitespace passes.
 */
namespace MiniPOS.Validations
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return value != null && !string.IsNullOrEmpty(value.ToString());
        }
    }
}
