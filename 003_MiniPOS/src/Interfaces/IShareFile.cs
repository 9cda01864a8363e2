/*
 * Contract for showing a share dialog for a file, with title and message.
 */
using System.Threading.Tasks;

namespace MiniPOS.Interfaces
{
    public interface IShareFile
    {
        Task Show(string title, string message, string filePath);
    }
}
