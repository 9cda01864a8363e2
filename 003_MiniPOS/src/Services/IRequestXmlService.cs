/*
 * Declares one generic post to a uri that sends a string body and returns TResult.
 */
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IRequestXmlService
    {
        Task<TResult> PostXmlAsync<TRequest, TResult>(string uri, string data);
    }
}
