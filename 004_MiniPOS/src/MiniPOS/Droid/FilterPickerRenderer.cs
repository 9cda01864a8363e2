/*
 * Styles the native control behind a FilterPicker, with the layout chosen by Android version. On
 * first attachment, Lollipop and later get text scaled by FontSize as a percent, zero margins and
 * padding, and tight line spacing. Older versions get a scale factor 1.2 times larger and a 10
 * pixel bottom margin and padding. On each element change, a non-empty Image replaces the
 * background with an unpadded white stroke shape under a 35 by 35 pixel bitmap aligned right.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MiniPOS.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MiniPOS.Droid
{
    public class FilterPickerRenderer : PickerRenderer
    {
        FilterPicker element;

        public FilterPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                var view = e.NewElement as FilterPicker;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Control?.SetPadding(10, 0, 0, 10);
                    // Example: a 40 px native text with FontSize 100 stays 40 * 1.0 = 40 px here.
                    Control.SetTextSize(ComplexUnitType.Px, Control.TextSize * (view.FontSize * 0.01f));
                    
                    var layout = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                    layout.SetMargins(0, 0, 0, 0);

                    LayoutParameters = layout;
                    Control.LayoutParameters = layout;
                    Control.SetPadding(0, 0, 0, 0);
                    Control.SetLineSpacing(0, 0.1f);
                    SetPadding(0, 0, 0, 0);
                }
                else
                {
                    // With the 0.012 factor, the same 40 px text and FontSize 100 becomes 40 * 1.2
                    // = 48 px.
                    Control.SetTextSize(ComplexUnitType.Px, Control.TextSize * (view.FontSize * 0.012f));

                    var layout = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                    layout.SetMargins(0, 0, 0, 10);

                    LayoutParameters = layout;
                    Control.LayoutParameters = layout;
                    Control.SetPadding(0, 0, 0, 10);
                }
            }
            element = (FilterPicker)Element;

            // An empty or null Image leaves the platform background in place.
            if (Control != null && Element != null && !string.IsNullOrEmpty(element.Image))
            {
                Control.Background = AddPickerStyles(element.Image);
            }
        }

        public LayerDrawable AddPickerStyles(string imagePath)
        {
            ShapeDrawable shape = new ShapeDrawable();
            shape.Paint.Color = Android.Graphics.Color.White;
            shape.SetPadding(0, 0, 0, 0);
            shape.Paint.SetStyle(Paint.Style.Stroke);

            Drawable[] drawable = {
                    shape,
                    GetDrawable(imagePath)
                };

            LayerDrawable layerDrawable = new LayerDrawable(drawable);

            // Zero insets leave the stroke shape covering the whole control.
            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }

        private BitmapDrawable GetDrawable(string imagePath)
        {
            // Image is a drawable resource name; it has to resolve to a bitmap drawable of this
            // package, or the lookup or the cast fails.
            var resourceId = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);
            var imageDrawable = ContextCompat.GetDrawable(Context, resourceId);
            var bitmap = ((BitmapDrawable)imageDrawable).Bitmap;
            var drawable = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bitmap, 35, 35, true));
            drawable.Gravity = GravityFlags.Right;

            return drawable;
        }
    }
}
