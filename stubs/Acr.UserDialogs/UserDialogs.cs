// Stands in for Acr.UserDialogs: alerts, confirms, prompts and action sheets go to the main page's own dialogs; toasts and loading to the screen.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public enum InputType { Default, Email, Name, Number, DecimalNumber, Password, NumericPassword, Phone, Url }

    public class ToastConfig
    {
        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public System.Drawing.Color? MessageTextColor { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }

        public ToastConfig(string message)
        {
            Message = message;
        }

        public ToastConfig SetDuration(int millis) { Duration = TimeSpan.FromMilliseconds(millis); return this; }
        public ToastConfig SetMessageTextColor(System.Drawing.Color color) { MessageTextColor = color; return this; }
        public ToastConfig SetBackgroundColor(System.Drawing.Color color) { BackgroundColor = color; return this; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public string Placeholder { get; set; }
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Toast(ToastConfig cfg);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        static IUserDialogs _instance;

        public static IUserDialogs Instance
        {
            get => _instance ?? (_instance = new UserDialogsImpl());
            set => _instance = value;
        }

        /// <summary>
        /// This does nothing in this stub, while the real Init on Android keeps track of the
        /// current activity from the object passed in.
        /// </summary>
        public static void Init(object activity)
        {
        }
    }

    public class UserDialogsImpl : IUserDialogs
    {
        static Page MainPage => Application.Current?.MainPage
            ?? throw new InvalidOperationException("There is no main page to show the dialog on");

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            AlertAsync(message, title, okText);
            // In this stub, Dispose on the returned object does nothing, whereas the library
            // returns a handle whose disposal closes the alert.
            return new Disposable();
        }

        /// <summary>
        /// The cancel token is ignored here and in the other dialog methods, while the library
        /// dismisses the dialog when the token is cancelled.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return MainPage.DisplayAlert(title, message, okText ?? "Ok");
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return MainPage.DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel");
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var keyboard = config.InputType == InputType.Number || config.InputType == InputType.DecimalNumber || config.InputType == InputType.NumericPassword
                ? Keyboard.Numeric
                : config.InputType == InputType.Email ? Keyboard.Email
                : config.InputType == InputType.Phone ? Keyboard.Telephone
                : config.InputType == InputType.Url ? Keyboard.Url
                : Keyboard.Default;
            var text = await MainPage.DisplayPromptAsync(config.Title, config.Message, config.OkText, config.CancelText,
                config.Placeholder, -1, keyboard, "");
            return new PromptResult(text != null, text ?? "");
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            return MainPage.DisplayActionSheet(title, cancel, destructive, buttons);
        }

        public IDisposable Toast(ToastConfig cfg)
        {
            // Only the message is used here: Duration and both colors are ignored, unlike the
            // library, which shows the toast for Duration in those colors.
            MessagingCenter.Send<object, string>(this, "Screen.Toast", cfg.Message);
            return new Disposable();
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            // onCancel, cancelText and maskType are ignored here, so no cancel button or mask
            // appears, unlike the library.
            var dialog = new ProgressDialog(this, title, false);
            if (show)
                dialog.Show();
            return dialog;
        }

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(this, title, true);
            if (show)
                dialog.Show();
            return dialog;
        }

        ProgressDialog _loading;

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _loading?.Hide();
            _loading = (ProgressDialog)Loading(title, null, null, true, maskType);
        }

        public void HideLoading()
        {
            _loading?.Hide();
            _loading = null;
        }

        internal void SendLoading(string text)
        {
            MessagingCenter.Send<object, string>(this, "Screen.Loading", text);
        }

        class Disposable : IDisposable
        {
            public void Dispose()
            {
            }
        }

        class ProgressDialog : IProgressDialog
        {
            readonly UserDialogsImpl _owner;
            readonly bool _showPercent;
            string _title;
            int _percent;

            public ProgressDialog(UserDialogsImpl owner, string title, bool showPercent)
            {
                _owner = owner;
                _title = title;
                _showPercent = showPercent;
            }

            public bool IsShowing { get; private set; }

            public string Title { get => _title; set { _title = value; Refresh(); } }

            public int PercentComplete { get => _percent; set { _percent = Math.Max(0, Math.Min(100, value)); Refresh(); } }

            string Text => _showPercent ? $"{_title ?? ""} {_percent}%".Trim() : (_title ?? "");

            void Refresh()
            {
                if (IsShowing)
                    _owner.SendLoading(Text);
            }

            public void Show()
            {
                IsShowing = true;
                Refresh();
            }

            public void Hide()
            {
                if (!IsShowing)
                    return;
                IsShowing = false;
                _owner.SendLoading(null);
            }

            public void Dispose() => Hide();
        }
    }
}
