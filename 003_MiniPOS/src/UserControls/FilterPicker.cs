using Xamarin.Forms;

namespace MiniPOS.UserControls
{
    /// <summary>
    /// The picker of the list filters (category, unit); the Android head draws it.
    /// </summary>
    public class FilterPicker : Picker
    {
    }
}
