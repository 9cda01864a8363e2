using Newtonsoft.Json;

namespace MiniPOS.Models
{
    /// <summary>
    /// The answer of the identity server's token endpoint.
    /// </summary>
    public class TokenModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
