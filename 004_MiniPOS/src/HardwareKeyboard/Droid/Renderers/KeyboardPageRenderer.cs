/*
 * Turns hardware key releases on an Android KeyboardPage into calls on that page. The renderer
 * makes itself focusable and requests focus when attached while visible and again on each
 * Appearing of the page, so key events keep reaching it. OnKeyUp sends Ctrl+C, Ctrl+V and Ctrl+X
 * to OnKeyCommand, and passes plain letter and digit keys to the page's OnKeyUp with the key name
 * and a log description.
 */
using Android.Content;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using MiniPOS.Controls;

namespace HardwareKeyboard.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class KeyboardPageRenderer : PageRenderer
    {
        private KeyboardPage _page => Element as KeyboardPage;

        public KeyboardPageRenderer(Context context) : base(context)
        {
            // Without both focus flags the view could not take focus, and key events would not
            // reach OnKeyUp.
            Focusable = true;
            FocusableInTouchMode = true;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            if (this.Visibility == ViewStates.Visible)
            {
                RequestFocus();
            }

            _page.Appearing += (sender, args) =>
            {
                RequestFocus();
            };
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            bool handled = false;

            if (e.IsCtrlPressed)
            {
                switch(keyCode)
                {
                    case Keycode.C:
                        _page?.OnKeyCommand(KeyCommand.Search);
                        handled = true;
                        break;

                    case Keycode.V:
                        _page?.OnKeyCommand(KeyCommand.ClearCode);
                        handled = true;
                        break;

                    case Keycode.X:
                        _page?.OnKeyCommand(KeyCommand.ShowAll);
                        break;
                }
            }
            else
            {
                // The range checks rely on the Keycode values being contiguous, so A to Z, the
                // top-row digits and the numpad digits each form one interval.
                if(keyCode >= Keycode.A && keyCode <= Keycode.Z)
                {
                    handled = true;
                } 
                else if(keyCode >= Keycode.Num0 && keyCode <= Keycode.Num9 || keyCode >= Keycode.Numpad0 && keyCode <= Keycode.Numpad9)
                {
                    handled = true;
                }

                // Example: on a page named Sale, releasing the top-row 5 key gives the key name
                // Num5 and the description "Sale : OnKeyUp : Num5".
                string description = $"{_page?.Name ?? string.Empty} : OnKeyUp : {keyCode}";

                if (handled)
                {
                    _page?.OnKeyUp(keyCode.ToString(), description);
                }
            }

            // Keys not marked handled fall through to the base handling.
            return handled || base.OnKeyUp(keyCode, e);
        }
    }
}
