using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels.Help
{
    /// <summary>
    /// View model of the privacy policy page; the page shows a fixed text.
    /// </summary>
    public class PrivacyPoliciesViewModel : ViewModelBase
    {
    }
}
