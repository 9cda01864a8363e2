/*
 * Shows alerts, confirmations and toasts through the shared Acr.UserDialogs instance.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace MiniPOS.Services.Impl
{
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }

        public void ShowAlert(string message, string title, string buttonLabel)
        {
            UserDialogs.Instance.Alert(message, title, buttonLabel);
        }

        public Task<bool> ShowConfirmedAsync(string message, string title, string okText, string cancelText)
        {
            // The task yields true when the user taps the ok button.
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }
        // kreiramo ToastConfig i posle ga pokazujemo preko User Dialoga
        public void ShowToast(string message, int duration =5000)
        {
           var config =  new ToastConfig(message);
            // The default duration of 5000 is in milliseconds, so the toast stays for five
            // seconds.
            config.SetDuration(duration);
            config.SetMessageTextColor(System.Drawing.Color.White);
            // White text on a dark background keeps the message readable.
            config.SetBackgroundColor(System.Drawing.Color.FromArgb(33, 44, 55));
           UserDialogs.Instance.Toast(config);
        }

    }
}
