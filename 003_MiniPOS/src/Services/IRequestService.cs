/*
 * Declares generic calls by uri: the single-type Post and Put send and return the same type, the
 * two-type forms separate request from result, and AuthPostAsync sends a raw string.
 */
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IRequestService
    {
        Task<TResult> GetAsync<TResult>(string uri);
        Task<TResult> PostAsync<TResult>(string uri, TResult data);
        Task<TResult> PostAsync<TRequest, TResult>(string uri, TRequest data);
        Task<TResult> AuthPostAsync<TRequest, TResult>(string uri, string request);
        Task<TResult> PutAsync<TResult>(string uri, TResult data);
        Task<TResult> PutAsync<TRequest, TResult>(string uri, TRequest data);
    }
}
