using Fiskalizacija.Efi;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Posts a signed SOAP message to the tax service and reads its reply; a SOAP fault is thrown
    /// by the reply parser, a failed connection is an HttpRequestException.
    /// </summary>
    public class RequestXmlService : IRequestXmlService
    {
        public async Task<TResult> PostXmlAsync<TRequest, TResult>(string uri, string data)
        {
            using (var httpClient = new HttpClient())
            {
                var content = new StringContent(data, Encoding.UTF8, "text/xml");
                var response = await httpClient.PostAsync(uri, content);
                string serialized = await response.Content.ReadAsStringAsync();
                return Fiscalization.ParseResponse<TResult>(serialized);
            }
        }
    }
}
