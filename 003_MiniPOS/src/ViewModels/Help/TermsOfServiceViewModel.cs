using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels.Help
{
    /// <summary>
    /// View model of the terms of service page; the page shows a fixed text.
    /// </summary>
    public class TermsOfServiceViewModel : ViewModelBase
    {
    }
}
