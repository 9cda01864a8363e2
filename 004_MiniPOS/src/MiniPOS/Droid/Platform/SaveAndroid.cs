using System;
using System.IO;
using System.Threading.Tasks;
using MiniPOS.Droid.Platform;
using MiniPOS.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(SaveAndroid))]
namespace MiniPOS.Droid.Platform
{
    /// <summary>
    /// Writes the document to the app's files folder and tells where it is.
    /// </summary>
    public class SaveAndroid : ISave
    {
        public Task SaveAndView(string filename, string contentType, MemoryStream stream)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
            File.WriteAllBytes(path, stream.ToArray());
            MessagingCenter.Send<object, string>(this, "Screen.Toast", $"Sačuvano ({contentType}): {path}");
            return Task.CompletedTask;
        }
    }
}
