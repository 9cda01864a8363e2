using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MiniPOS.Validations
{
    /// <summary>
    /// A value with its rules; Validate checks every rule and keeps the result in IsValid.
    /// </summary>
    public class ValidatableObject<T> : BindableObject, IValidity
    {
        private T _value;
        private bool _isValid = true;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public T Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(); }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; OnPropertyChanged(); }
        }

        public bool Validate()
        {
            IsValid = Validations.All(rule => rule.Check(Value));
            return IsValid;
        }
    }
}
