using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace MiniPOS.Services
{
    /// <summary>
    /// View-model-first navigation: each call names the view model; the page is the view named
    /// like it, and the view model's InitializeAsync receives the parameter.
    /// </summary>
    public interface INavigationService
    {
        Task NavigateToAsync<TViewModel>(object parameter = null);
        Task NavigateToModalAsync<TViewModel>(object parameter = null);
        Task<PopupPage> NavigateToPopupAsync<TViewModel>(object parameter = null);
        Task NavigateToRootPage();
        Task RemoveLastFromBackStackAsync();
        Task RemoveModalAsync();
    }
}
