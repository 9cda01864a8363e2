using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// View model of the management menu; its entries are Management.All.
    /// </summary>
    public class ManagementViewModel : ViewModelBase
    {
    }
}
