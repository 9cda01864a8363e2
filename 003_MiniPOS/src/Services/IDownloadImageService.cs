/*
 * Declares one awaitable operation that takes a url and an id string.
 */
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IDownloadImageService
    {
        Task DownloadImage(string url, string id);
    }
}
