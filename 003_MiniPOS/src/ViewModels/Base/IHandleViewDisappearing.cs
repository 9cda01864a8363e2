/*
 * Declares one awaitable handler that receives a Xamarin.Forms VisualElement as its view
 * disappears.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Base
{
    public interface IHandleViewDisappearing
    {
        Task OnViewDisappearingAsync(VisualElement view);
    }
}
