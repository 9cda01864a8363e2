/*
 * Base page that gives subclasses empty virtual hooks for key presses and key commands to
 * override.
 */
using Xamarin.Forms;

namespace MiniPOS.Controls
{
    public class KeyboardPage : ContentPage
    {
        public string Name { get; set; }

        public virtual void OnKeyUp(string text, string description)
        {

        }

        public virtual void OnKeyCommand(KeyCommand command)
        {
            
        }


    }
}
