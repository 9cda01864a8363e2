/*
 * Holds the server and auth endpoints, each starting from the matching GlobalSettings default
 * endpoint.
 */
namespace MiniPOS.Models
{
    public class Serveri
    {

        public string ServerUri { get; set; } = GlobalSettings.DefaultServerEndpoint;

        public string ServerAuth { get; set; } = GlobalSettings.DefaultIdentityServerEndpoint;

    }
}
