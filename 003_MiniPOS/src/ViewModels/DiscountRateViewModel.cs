using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// A customer discount rate in percent; no change notification is raised.
    /// </summary>
    public class DiscountRateViewModel : ViewModelBase
    {
        public float? DiscountRate { get; set; }
    }
}
