// Stands in for Syncfusion.SfNumericTextBox.XForms' SfNumericTextBox: an Entry whose text is parsed into a numeric Value.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public enum Parsers { Double, Decimal }
    public enum PercentDisplayMode { Compute, Value }
    public enum ValueChangeMode { OnLostFocus, OnKeyFocus }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value, object oldValue) { Value = value; OldValue = oldValue; }
        public object Value { get; }
        public object OldValue { get; }
    }

    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericTextBox), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfNumericTextBox)b).ShowValue());
        public static readonly BindableProperty FormatStringProperty = Create(nameof(FormatString), "n");
        public static readonly BindableProperty MaximumNumberDecimalDigitsProperty = Create(nameof(MaximumNumberDecimalDigits), 2);
        /// <summary>
        /// BorderColor is only stored and no border is drawn with it, unlike Syncfusion's box,
        /// which draws its border in this colour.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(SfNumericTextBox), TextAlignment.Start,
            propertyChanged: (b, o, n) => ((Entry)b).HorizontalTextAlignment = (TextAlignment)n);
        // Minimum and Maximum take numbers or numeric text.
        public static readonly BindableProperty MinimumProperty = Create<object>(nameof(Minimum), double.MinValue);
        public static readonly BindableProperty MaximumProperty = Create<object>(nameof(Maximum), double.MaxValue);
        public static readonly BindableProperty ParserModeProperty = Create(nameof(ParserMode), Parsers.Double);
        /// <summary>
        /// PercentDisplayMode is never read here: a percent format shows the Value as it stands, 10
        /// as 10 %, whereas Syncfusion's Compute mode shows the Value multiplied by 100.
        /// </summary>
        public static readonly BindableProperty PercentDisplayModeProperty = Create(nameof(PercentDisplayMode), PercentDisplayMode.Compute);
        public static readonly BindableProperty ValueChangeModeProperty = Create(nameof(ValueChangeMode), ValueChangeMode.OnLostFocus);
        /// <summary>
        /// SelectAllOnFocus is only stored: focusing this box selects nothing, unlike Syncfusion's,
        /// which selects the whole text on focus when it is true.
        /// </summary>
        public static readonly BindableProperty SelectAllOnFocusProperty = Create(nameof(SelectAllOnFocus), false);
        public static readonly BindableProperty AllowNullProperty = Create(nameof(AllowNull), false);

        static BindableProperty Create<T>(string name, T value) =>
            BindableProperty.Create(name, typeof(T), typeof(SfNumericTextBox), value, propertyChanged: (b, o, n) => ((SfNumericTextBox)b).ShowValue());

        bool committing;

        public SfNumericTextBox()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (s, e) => { if (ValueChangeMode == ValueChangeMode.OnKeyFocus || !IsFocused) Commit(); };
            Completed += (s, e) => { Commit(); ShowValue(); };
            Unfocused += (s, e) => { Commit(); ShowValue(); };
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }
        public int MaximumNumberDecimalDigits { get => (int)GetValue(MaximumNumberDecimalDigitsProperty); set => SetValue(MaximumNumberDecimalDigitsProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }
        public double Minimum { get => ToDouble(GetValue(MinimumProperty)); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => ToDouble(GetValue(MaximumProperty)); set => SetValue(MaximumProperty, value); }
        public Parsers ParserMode { get => (Parsers)GetValue(ParserModeProperty); set => SetValue(ParserModeProperty, value); }
        public PercentDisplayMode PercentDisplayMode { get => (PercentDisplayMode)GetValue(PercentDisplayModeProperty); set => SetValue(PercentDisplayModeProperty, value); }
        public ValueChangeMode ValueChangeMode { get => (ValueChangeMode)GetValue(ValueChangeModeProperty); set => SetValue(ValueChangeModeProperty, value); }
        public bool SelectAllOnFocus { get => (bool)GetValue(SelectAllOnFocusProperty); set => SetValue(SelectAllOnFocusProperty, value); }
        public bool AllowNull { get => (bool)GetValue(AllowNullProperty); set => SetValue(AllowNullProperty, value); }

        public event EventHandler<ValueEventArgs> ValueChanged;

        // A percent box holds the percent itself (10 for 10 %) and shows it with a percent sign.
        bool IsPercent => FormatString?.StartsWith("p", StringComparison.OrdinalIgnoreCase) == true;

        static double ToDouble(object value) => value is string s ? double.Parse(s, CultureInfo.InvariantCulture) : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);

        // Typed text becomes the Value, of the type the Value already has (else the parser's type).
        void Commit()
        {
            if (committing)
                return;
            var text = Text?.Trim().TrimEnd('%').Trim();
            object value;
            if (string.IsNullOrEmpty(text))
            {
                value = AllowNull ? null : Convert(0);
            }
            else
            {
                if (!double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number) &&
                    !double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    return;
                number = Math.Round(Math.Min(Math.Max(number, Minimum), Maximum), Math.Max(0, Math.Min(15, MaximumNumberDecimalDigits)), MidpointRounding.AwayFromZero);
                value = Convert(number);
            }
            var old = Value;
            if (Equals(old, value))
                return;
            committing = true;
            try { Value = value; }
            finally { committing = false; }
            ValueChanged?.Invoke(this, new ValueEventArgs(value, old));
        }

        object Convert(double number)
        {
            var type = Value?.GetType() ?? (ParserMode == Parsers.Decimal ? typeof(decimal) : typeof(double));
            return System.Convert.ChangeType(type == typeof(int) || type == typeof(long) ? Math.Round(number, MidpointRounding.AwayFromZero) : number, type, CultureInfo.InvariantCulture);
        }

        void ShowValue()
        {
            if (committing || IsFocused)
                return;
            committing = true;
            try { Text = Value == null ? null : ToDouble(Value).ToString(Format(), CultureInfo.CurrentCulture) + (IsPercent ? " %" : ""); }
            finally { committing = false; }
        }

        string Format()
        {
            var format = string.IsNullOrEmpty(FormatString) || IsPercent ? "n" : FormatString;
            return format.Length == 1 && "nNcCfF".IndexOf(format[0]) >= 0 ? format + MaximumNumberDecimalDigits : format;
        }
    }
}
