/*
 * Maps a JSON tenant response with the keys success, tenantId and name onto properties through
 * Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace MiniPOS.Models
{
    public class TenantResponseModel
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
