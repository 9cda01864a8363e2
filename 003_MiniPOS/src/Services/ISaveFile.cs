/*
 * Declares writing a MemoryStream to a file with a name and content type, writing back an Excel
 * file, and a capture that returns bytes; ISave separately offers save-and-view.
 */
using System.IO;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface ISaveFile
    {
        Task<bool> WriteBackExcelFile(string filePath, string contentType, MemoryStream stream);
        Task<bool> Save(string filename, string contentType, MemoryStream stream);
        void SaveFile(string filename, string contentType, MemoryStream stream);
        Task<byte[]> CaptureAsync();
    }

    public interface ISave
    {
        Task SaveAndView(string filename, string contentType, MemoryStream stream);
    }
}
