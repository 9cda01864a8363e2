// Stands in for Syncfusion.SfNumericUpDown.XForms' SfNumericUpDown: an Entry with a numeric Value kept between Minimum and Maximum.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public enum SpinButtonAlignment { Right, Left, Both }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value, object oldValue) { Value = value; OldValue = oldValue; }
        public object Value { get; }
        public object OldValue { get; }
    }

    public class UpDownButtonSettings : BindableObject
    {
        public static readonly BindableProperty ButtonHeightProperty = BindableProperty.Create(nameof(ButtonHeight), typeof(double), typeof(UpDownButtonSettings), 0d);
        public static readonly BindableProperty ButtonWidthProperty = BindableProperty.Create(nameof(ButtonWidth), typeof(double), typeof(UpDownButtonSettings), 0d);
        public static readonly BindableProperty ButtonViewProperty = BindableProperty.Create(nameof(ButtonView), typeof(View), typeof(UpDownButtonSettings), null);

        public double ButtonHeight { get => (double)GetValue(ButtonHeightProperty); set => SetValue(ButtonHeightProperty, value); }
        public double ButtonWidth { get => (double)GetValue(ButtonWidthProperty); set => SetValue(ButtonWidthProperty, value); }
        public View ButtonView { get => (View)GetValue(ButtonViewProperty); set => SetValue(ButtonViewProperty, value); }
    }

    public class SfNumericUpDown : Entry
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericUpDown), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ShowValue());
        public static readonly BindableProperty MinimumProperty = Create(nameof(Minimum), double.MinValue);
        public static readonly BindableProperty MaximumProperty = Create(nameof(Maximum), double.MaxValue);
        public static readonly BindableProperty StepValueProperty = Create(nameof(StepValue), 1d);
        public static readonly BindableProperty AllowNullProperty = Create(nameof(AllowNull), false);
        public static readonly BindableProperty FormatStringProperty = Create(nameof(FormatString), "n");
        public static readonly BindableProperty MaximumDecimalDigitsProperty = Create(nameof(MaximumDecimalDigits), 2);
        /// <summary>
        /// SpinButtonAlignment, UpDownButtonColor and the increment and decrement button settings
        /// are only stored here. Changing them just reformats the text, because this stub draws no
        /// spin buttons. Syncfusion's control shows up and down buttons laid out and coloured by
        /// these settings.
        /// </summary>
        public static readonly BindableProperty SpinButtonAlignmentProperty = Create(nameof(SpinButtonAlignment), SpinButtonAlignment.Right);
        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(SfNumericUpDown), TextAlignment.Start,
            propertyChanged: (b, o, n) => ((Entry)b).HorizontalTextAlignment = (TextAlignment)n);
        public static readonly BindableProperty UpDownButtonColorProperty = Create(nameof(UpDownButtonColor), Color.Default);
        public static readonly BindableProperty IncrementButtonSettingsProperty = Create<UpDownButtonSettings>(nameof(IncrementButtonSettings), null);
        public static readonly BindableProperty DecrementButtonSettingsProperty = Create<UpDownButtonSettings>(nameof(DecrementButtonSettings), null);

        static BindableProperty Create<T>(string name, T value) =>
            BindableProperty.Create(name, typeof(T), typeof(SfNumericUpDown), value, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ShowValue());

        bool committing;

        public SfNumericUpDown()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (s, e) => { if (!IsFocused) Commit(Parse()); };
            Completed += (s, e) => { Commit(Parse()); ShowValue(); };
            Unfocused += (s, e) => { Commit(Parse()); ShowValue(); };
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double StepValue { get => (double)GetValue(StepValueProperty); set => SetValue(StepValueProperty, value); }
        public bool AllowNull { get => (bool)GetValue(AllowNullProperty); set => SetValue(AllowNullProperty, value); }
        public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }
        public int MaximumDecimalDigits { get => (int)GetValue(MaximumDecimalDigitsProperty); set => SetValue(MaximumDecimalDigitsProperty, value); }
        public SpinButtonAlignment SpinButtonAlignment { get => (SpinButtonAlignment)GetValue(SpinButtonAlignmentProperty); set => SetValue(SpinButtonAlignmentProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }
        public Color UpDownButtonColor { get => (Color)GetValue(UpDownButtonColorProperty); set => SetValue(UpDownButtonColorProperty, value); }
        public UpDownButtonSettings IncrementButtonSettings { get => (UpDownButtonSettings)GetValue(IncrementButtonSettingsProperty); set => SetValue(IncrementButtonSettingsProperty, value); }
        public UpDownButtonSettings DecrementButtonSettings { get => (UpDownButtonSettings)GetValue(DecrementButtonSettingsProperty); set => SetValue(DecrementButtonSettingsProperty, value); }

        public event EventHandler<ValueEventArgs> ValueChanged;

        // The spin buttons: one step up or down.
        public void Increment() => Commit(Number + StepValue);
        public void Decrement() => Commit(Number - StepValue);

        double Number => Value == null ? 0 : Convert.ToDouble(Value, CultureInfo.InvariantCulture);

        double? Parse()
        {
            var text = Text?.Trim();
            if (string.IsNullOrEmpty(text))
                return AllowNull ? (double?)null : 0;
            if (double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number) ||
                double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return number;
            return Number;
        }

        // The new number, kept in range and rounded, becomes the Value in the type the Value already has.
        void Commit(double? number)
        {
            if (committing)
                return;
            object value = null;
            if (number != null)
            {
                var n = Math.Round(Math.Min(Math.Max(number.Value, Minimum), Maximum), Math.Max(0, Math.Min(15, MaximumDecimalDigits)), MidpointRounding.AwayFromZero);
                var type = Value?.GetType() ?? typeof(double);
                value = Convert.ChangeType(type == typeof(int) || type == typeof(long) ? Math.Round(n, MidpointRounding.AwayFromZero) : n, type, CultureInfo.InvariantCulture);
            }
            var old = Value;
            if (Equals(old, value))
                return;
            committing = true;
            try { Value = value; }
            finally { committing = false; }
            ShowValue();
            ValueChanged?.Invoke(this, new ValueEventArgs(value, old));
        }

        void ShowValue()
        {
            if (committing || IsFocused)
                return;
            var format = string.IsNullOrEmpty(FormatString) ? "n" : FormatString;
            if (format.Length == 1 && "nNfF".IndexOf(format[0]) >= 0)
                format += MaximumDecimalDigits;
            committing = true;
            try { Text = Value == null ? null : Convert.ToDouble(Value, CultureInfo.InvariantCulture).ToString(format, CultureInfo.CurrentCulture); }
            finally { committing = false; }
        }
    }
}
