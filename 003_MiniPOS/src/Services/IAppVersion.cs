/*
 * Contract for getting the application's version number as a string.
 */
namespace MiniPOS.Services
{
    public interface IAppVersion
    {
        string GetVersionNumber();
    }
}
