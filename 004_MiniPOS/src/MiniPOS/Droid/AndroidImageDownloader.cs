/*
 * Downloads an image for the shared code and broadcasts the bytes. DownloadImage starts a
 * DownloadImageTask and waits on its result. When bytes arrived, it sends a DownloadItem with the
 * given id through MessagingCenter under the ImageDownloadCompleted key; a null result sends
 * nothing.
 */
using System.Threading.Tasks;
using System;
using DataModel;
using DataModel.DTO;
using MiniPOS.Services;
using MiniPOS.AppSettings;
using Toast = Android.Widget.Toast;
using Android.Content;
using FFImageLoading;
using Xamarin.Forms;

[assembly: Dependency(typeof(MiniPOS.Droid.AndroidImageDownloader))]
namespace MiniPOS.Droid
{
    public class AndroidImageDownloader : IDownloadImageService
    {
        public async Task DownloadImage(string url, string id)
        {
            var downloadTask = new DownloadImageTask();
            downloadTask.Execute(url);

            var bytes = downloadTask.GetResult();

            if (bytes != null)
            {
                MessagingCenter.Send(new DownloadItem(id, bytes), AppSettings.Settings.ImageDownloadCompleted);
            }

            await Task.FromResult<bool>(true);
        }
    }
}
