// Stands in for Android.Graphics, Android.Graphics.Drawables, Android.Net and AndroidX of Mono.Android: colours, bitmaps and drawables the renderers build, and the file provider that shares a file.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Transparent => new Color(0);

        public override string ToString() => $"#{argb:X8}";
    }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Only the size is kept here, and no pixels are scaled, while Android draws the source
        /// into the new bitmap.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap { Width = dstWidth, Height = dstHeight };
    }

    public class Paint : Java.Lang.Object
    {
        Style style = Style.Fill;

        public Color Color { get; set; }

        public virtual void SetStyle(Style style) => this.style = style;

        public sealed class Style : Java.Lang.Object
        {
            internal static Style Fill { get; } = new Style();
            public static Style Stroke { get; } = new Style();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }

    public class ShapeDrawable : Drawable
    {
        int paddingLeft, paddingTop, paddingRight, paddingBottom;

        public Paint Paint { get; } = new Paint();

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            paddingLeft = left; paddingTop = top; paddingRight = right; paddingBottom = bottom;
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }
        public virtual GravityFlags Gravity { get; set; }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;
        readonly int[][] insets;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
            insets = new int[layers.Length][];
        }

        public virtual void SetLayerInset(int index, int l, int t, int r, int b) => insets[index] = new[] { l, t, r, b };
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        sealed class StringUri : Uri
        {
            readonly string uri;

            public StringUri(string uri) { this.uri = uri; }

            public override string ToString() => uri;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        /// <summary>A content URI of a provider that the manifest declares; its paths name the app's files folder "files".</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!ContextWrapper.manifest.Descendants("provider").Any(p => (string)p.Attribute(ContextWrapper.AndroidNs + "authorities") == authority))
                throw new Java.Lang.Throwable("Couldn't find meta-data for provider with authority " + authority);
            // This stub does not check the file's folder against the provider's configured paths,
            // while the library throws IllegalArgumentException for a file outside them.
            return Android.Net.Uri.Parse("content://" + authority + "/files/" + System.Uri.EscapeDataString(System.IO.Path.GetFileName(file.Path)));
        }
    }

    public class ContextCompat
    {
        /// <summary>The app ships no drawable resources, so every id is unknown.</summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => throw new Java.Lang.Throwable($"Resource ID #0x{id:x} not found");
    }
}
