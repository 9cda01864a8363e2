// Stands in for Syncfusion.Buttons.XForms: SfButton, SfCheckBox, SfRadioButton, SfRadioGroup and SfSwitch over Xamarin.Forms' own controls.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : Button
    {
        /// <summary>
        /// Content is only given this button as its parent and nothing draws it, so the button
        /// shows its Text alone, unlike Syncfusion's SfButton, which lays out and shows its Content
        /// view.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfButton), null,
            propertyChanged: (b, o, n) => { if (n is View v) v.Parent = (Element)b; });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked) { IsChecked = isChecked; }
        public bool? IsChecked { get; }
    }

    public class SfCheckBox : CheckBox
    {
        public new static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfCheckBox)b).OnStateChanged((bool?)n));
        /// <summary>
        /// Text is stored but nothing shows it beside the box in this stub, unlike Syncfusion's
        /// SfCheckBox, which shows it as the box's label.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), null);
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default,
            propertyChanged: (b, o, n) => ((CheckBox)b).Color = (Color)n);
        /// <summary>
        /// IsThreeState is never read here: a tap only toggles between true and false, and a null
        /// state is drawn as unchecked, while Syncfusion's three-state check box also cycles to the
        /// indeterminate state and draws it.
        /// </summary>
        public static readonly BindableProperty IsThreeStateProperty = BindableProperty.Create(nameof(IsThreeState), typeof(bool), typeof(SfCheckBox), false);

        public SfCheckBox()
        {
            CheckedChanged += (s, e) => { if ((IsChecked == true) != e.Value) IsChecked = e.Value; };
        }

        public new bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        public bool IsThreeState { get => (bool)GetValue(IsThreeStateProperty); set => SetValue(IsThreeStateProperty, value); }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        void OnStateChanged(bool? state)
        {
            base.IsChecked = state == true;
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }
    }

    public class SfRadioButton : RadioButton
    {
        public new static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfRadioButton), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfRadioButton)b).OnStateChanged((bool?)n));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfRadioButton), null,
            propertyChanged: (b, o, n) => ((RadioButton)b).Content = n);
        public static readonly BindableProperty IsThreeStateProperty = BindableProperty.Create(nameof(IsThreeState), typeof(bool), typeof(SfRadioButton), false);

        public SfRadioButton()
        {
            CheckedChanged += (s, e) => { if ((IsChecked == true) != e.Value) IsChecked = e.Value; };
        }

        public new bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsThreeState { get => (bool)GetValue(IsThreeStateProperty); set => SetValue(IsThreeStateProperty, value); }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        void OnStateChanged(bool? state)
        {
            base.IsChecked = state == true;
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }
    }

    // Holds radio buttons of which at most one is checked.
    public class SfRadioGroup : StackLayout
    {
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is SfRadioButton radio)
                radio.StateChanged += (s, e) =>
                {
                    if (e.IsChecked == true)
                        foreach (var other in Children.OfType<SfRadioButton>().Where(r => r != radio && r.IsChecked == true))
                            other.IsChecked = false;
                };
        }
    }

    public enum VisualType { Default, Material, Cupertino, Fluent }

    public abstract class SwitchState { }
    public class OnState : SwitchState { }
    public class OffState : SwitchState { }
    public class IndeterminateState : SwitchState { }

    public abstract class SwitchSettings : BindableObject { }

    public class CupertinoSwitchSettings<T> : SwitchSettings where T : SwitchState
    {
        public static readonly BindableProperty ThumbBorderColorProperty = BindableProperty.Create(nameof(ThumbBorderColor), typeof(Color), typeof(CupertinoSwitchSettings<T>), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create(nameof(ThumbColor), typeof(Color), typeof(CupertinoSwitchSettings<T>), Color.Default);
        public static readonly BindableProperty TrackBorderColorProperty = BindableProperty.Create(nameof(TrackBorderColor), typeof(Color), typeof(CupertinoSwitchSettings<T>), Color.Default);
        public static readonly BindableProperty TrackColorProperty = BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(CupertinoSwitchSettings<T>), Color.Default);

        public Color ThumbBorderColor { get => (Color)GetValue(ThumbBorderColorProperty); set => SetValue(ThumbBorderColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public Color TrackBorderColor { get => (Color)GetValue(TrackBorderColorProperty); set => SetValue(TrackBorderColorProperty, value); }
        public Color TrackColor { get => (Color)GetValue(TrackColorProperty); set => SetValue(TrackColorProperty, value); }
    }

    public class SfSwitch : Switch
    {
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Switch)b).IsToggled = (bool?)n == true);
        /// <summary>
        /// AllowIndeterminateState, VisualType and SwitchSettings are stored but never read, so the
        /// switch keeps the platform look and a null IsOn shows as off, unlike Syncfusion's
        /// SfSwitch, which styles itself from them.
        /// </summary>
        public static readonly BindableProperty AllowIndeterminateStateProperty = BindableProperty.Create(nameof(AllowIndeterminateState), typeof(bool), typeof(SfSwitch), false);
        public static readonly BindableProperty VisualTypeProperty = BindableProperty.Create(nameof(VisualType), typeof(VisualType), typeof(SfSwitch), VisualType.Default);
        public static readonly BindableProperty SwitchSettingsProperty = BindableProperty.Create(nameof(SwitchSettings), typeof(SwitchSettings), typeof(SfSwitch), null);

        public SfSwitch()
        {
            Toggled += (s, e) => { if ((IsOn == true) != e.Value) IsOn = e.Value; };
        }

        public bool? IsOn { get => (bool?)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
        public bool AllowIndeterminateState { get => (bool)GetValue(AllowIndeterminateStateProperty); set => SetValue(AllowIndeterminateStateProperty, value); }
        public VisualType VisualType { get => (VisualType)GetValue(VisualTypeProperty); set => SetValue(VisualTypeProperty, value); }
        public SwitchSettings SwitchSettings { get => (SwitchSettings)GetValue(SwitchSettingsProperty); set => SetValue(SwitchSettingsProperty, value); }
    }
}
