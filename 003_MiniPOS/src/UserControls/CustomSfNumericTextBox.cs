using Syncfusion.SfNumericTextBox.XForms;

namespace MiniPOS.UserControls
{
    /// <summary>
    /// The app's numeric box; its border colour is set from code to mark a wrong value.
    /// </summary>
    public class CustomSfNumericTextBox : SfNumericTextBox
    {
    }
}
