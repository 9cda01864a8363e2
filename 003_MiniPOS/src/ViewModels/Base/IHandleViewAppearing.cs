/*
 * Declares one awaitable handler that receives a Xamarin.Forms VisualElement as its view appears.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Base
{
    public interface IHandleViewAppearing
    {
        Task OnViewAppearingAsync(VisualElement view);
    }
}
