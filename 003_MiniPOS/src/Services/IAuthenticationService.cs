/*
 * Contract for signing in with email and password, refreshing the session token and switching the
 * active tenant, while exposing the signed-in user.
 */
using System.Threading.Tasks;
using MiniPOS.Models;

namespace MiniPOS.Services
{
    public interface IAuthenticationService
    {
        bool IsAuthenticated { get; }
        User AuthenticatedUser { get; }
        Task<bool> LoginAsync(string email, string password);
        Task<bool> RefreshTokenAsync();
        Task<Tenant> ChangeTenantAsync(string tenantName, string pib, bool demo);
    }
}
