/*
 * Contract for a platform service that closes the running application.
 */
namespace MiniPOS.Interfaces
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
