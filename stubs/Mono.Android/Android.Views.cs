// Stands in for Android.Views and Android.Widget of Mono.Android: the view members the head's renderers and splash screen set, and the text size units.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { Left = 3, Right = 5 }

    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum Keycode
    {
        Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Numpad0 = 144, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9
    }

    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>
        /// Always false in this stub; Android reports the event's meta state.
        /// </summary>
        public bool IsCtrlPressed { get; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public virtual ViewStates Visibility { get; set; }

        public bool RequestFocus() => Focusable && Visibility == ViewStates.Visible;

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        /// <summary>
        /// Padding is dropped in this stub; Android keeps it and lays the content out inside it.
        /// </summary>
        public virtual void SetPadding(int left, int top, int right, int bottom) { }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual Drawable Background { get; set; }
        public virtual StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context) { }

        public class LayoutParams : Java.Lang.Object
        {
            public int Width, Height;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;

            public MarginLayoutParams(LayoutParams source) : base(source.Width, source.Height) { }

            public virtual void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public abstract class Window : Java.Lang.Object
    {
        public abstract View DecorView { get; }
        public abstract void SetStatusBarColor(Color color);
    }

    sealed class PhoneWindow : Window
    {
        public override View DecorView { get; } = new View(Android.App.Application.Context);
        public Color StatusBarColor;

        public override void SetStatusBarColor(Color color) => StatusBarColor = color;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }

        /// <summary>In scaled pixels; 14sp is the default text appearance.</summary>
        public virtual float TextSize { get; set; } = 14;
        float lineSpacingExtra, lineSpacingMultiplier = 1;

        public virtual void SetLineSpacing(float add, float mult) { lineSpacingExtra = add; lineSpacingMultiplier = mult; }

        /// <summary>The screen has density 1, so a pixel is a scaled pixel.</summary>
        public virtual void SetTextSize(Android.Util.ComplexUnitType unit, float size) => TextSize = size;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Toast : Java.Lang.Object { }
}
