using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels.Help
{
    /// <summary>
    /// View model of the help page; the page shows fixed texts only.
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
    }
}
