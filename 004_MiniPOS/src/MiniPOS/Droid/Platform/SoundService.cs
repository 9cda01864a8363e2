using MiniPOS.Droid.Platform;
using MiniPOS.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(SoundService))]
namespace MiniPOS.Droid.Platform
{
    /// <summary>
    /// The device's speaker is a line on the screen naming the sound played.
    /// </summary>
    public class SoundService : ISoundService
    {
        public void PlayAudioFile(string fileName)
        {
            MessagingCenter.Send<object, string>(this, "Screen.Toast", "♪ " + fileName);
        }
    }
}
