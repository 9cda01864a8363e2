/*
 * Declares user dialogs: an awaitable confirmation that yields a bool, an alert that can be
 * awaited or not, and a toast whose duration defaults to 3000.
 */
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IDialogService
    {
        Task<bool> ShowConfirmedAsync(string message, string title, string okText, string cancelText);
        Task ShowAlertAsync(string message, string title, string buttonLabel);
        void ShowAlert(string message, string title, string buttonLabel);
        void ShowToast(string message, int duration = 3000);
    }
}
