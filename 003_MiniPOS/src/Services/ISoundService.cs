/*
 * Declares one call that plays an audio file named by a string.
 */
namespace MiniPOS.Services
{
    public interface ISoundService
    {
        void PlayAudioFile(string fileName);
    }
}
