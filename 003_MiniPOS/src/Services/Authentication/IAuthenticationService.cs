using System.Threading.Tasks;
using DataModel;

namespace MiniPOS.Services.Authentication
{
    public interface IAuthenticationService
    {
        bool IsAuthenticated { get; }
        UserProfile AuthenticatedUser { get; }
        Task<bool> LoginAsync(string email, string password);
        Task<bool> LoginWithFacebookAsync();
        Task<bool> UserIsAuthenticatedAndValidAsync();
        Task LogoutAsync();
    }
}
