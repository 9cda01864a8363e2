using System.Threading.Tasks;
using MiniPOS.Helpers;
using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// View model of the root page (flyout and detail).
    /// </summary>
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Opens the sign-in page as a modal while there is no user with a valid token.
        /// </summary>
        public async Task CheckLogin()
        {
            if (!GlobalSettings.User.Valid())
            {
                await NavigationService.NavigateToModalAsync<LoginViewModel>(null);
            }
        }
    }
}
