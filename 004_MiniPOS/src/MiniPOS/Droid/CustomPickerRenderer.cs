/*
 * Styles the native control behind a CustomPicker. On first attachment it scales the text by the
 * element's FontSize as a percentage and clears margins and padding. On each element change, if
 * Image names a drawable, the control background becomes a layered drawable: a white stroke shape
 * underneath and that image, scaled to 35 by 35 pixels and aligned right, on top.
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
    public class CustomPickerRenderer : PickerRenderer
    {
        CustomPicker element;

        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                var view = e.NewElement as CustomPicker;

                Control?.SetPadding(10, 0, 0, 10);
                // FontSize is read as a percent of the native size: a 40 px control text with
                // FontSize 50 becomes 40 * 0.5 = 20 px.
                Control.SetTextSize(ComplexUnitType.Px, Control.TextSize * (view.FontSize * 0.01f));

                var layout = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layout.SetMargins(0, 0, 0, 0);

                LayoutParameters = layout;
                Control.LayoutParameters = layout;
                Control.SetPadding(0, 0, 0, 0);                
                // The 0.1 multiplier shrinks line height to a tenth of the font's normal spacing.
                Control.SetLineSpacing(0, 0.1f);
                SetPadding(0, 0, 0, 0);
            }

            element = (CustomPicker)Element;

            if (Control != null && Element != null && !string.IsNullOrEmpty(element.Image))
            {
                Control.Background = AddPickerStyles(element.Image);
            }
        }

        public LayerDrawable AddPickerStyles(string imagePath)
        {
            ShapeDrawable shape = new ShapeDrawable();
            shape.Paint.Color = Android.Graphics.Color.White;
            shape.SetPadding(5, 0, 0, 15);
            shape.Paint.SetStyle(Paint.Style.Stroke);

            // Array order sets drawing order: the stroke shape at index 0 is drawn first, and the
            // image goes over it.
            Drawable[] drawable = {
                    shape,
                    GetDrawable(imagePath)
                };

            LayerDrawable layerDrawable = new LayerDrawable(drawable);

            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }

        private BitmapDrawable GetDrawable(string imagePath)
        {
            // The name must match a bitmap drawable resource of this package; a missing name or a
            // non-bitmap drawable makes the lookup or the cast fail.
            var resourceId = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);
            var imageDrawable = ContextCompat.GetDrawable(Context, resourceId);
            var bitmap = ((BitmapDrawable)imageDrawable).Bitmap;
            var drawable = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bitmap, 35, 35, true));
            drawable.Gravity = GravityFlags.Right;

            return drawable;
        }
    }
}
