/*
 * Bindable view model holding just an integer Id and a Name, with no behaviour.
 */
using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels
{
    public class PaymentViewModel : ViewModelBase
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
