/*
 * Groups the server and auth endpoint strings with a tenant name and id.
 */
namespace MiniPOS.Models
{
    public class ServerTenantSetting
    {
        public string ServerUri { get; set; }
        public string ServerAuth { get; set; }

        public string TenantName { get; set; }
        public string TenantId { get; set; }



    }
}
