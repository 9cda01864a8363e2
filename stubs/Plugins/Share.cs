// Stands in for Plugin.Share: sharing and opening a browser are reported on the screen and in the log.
using System;
using System.Threading.Tasks;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public enum ShareUIActivityType
    {
        AddToReadingList, AirDrop, AssignToContact, CopyToPasteboard, Mail, Message, OpenInIBooks, PostToFacebook,
        PostToFlickr, PostToTencentWeibo, PostToTwitter, PostToVimeo, PostToWeibo, Print, SaveToCameraRoll, MarkupAsPDF
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
        public ShareUIActivityType[] ExcludedUIActivityTypes { get; set; }
    }

    public class ShareColor
    {
        public ShareColor(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }
    }

    public class BrowserOptions
    {
        public ShareColor SafariBarTintColor { get; set; }
        public ShareColor SafariControlTintColor { get; set; }
        public ShareColor ChromeToolbarColor { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
        Task<bool> OpenBrowser(string url, BrowserOptions options = null);
    }
}

namespace Plugin.Share
{
    public class ShareImplementation : Abstractions.IShare
    {
        public Task<bool> Share(Abstractions.ShareMessage message, Abstractions.ShareOptions options = null)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            var via = string.IsNullOrEmpty(options?.ChooserTitle) ? "" : $" ({options.ChooserTitle})";
            DeviceLog.Report($"Share{via}: {message.Title} | {message.Text} {message.Url}".TrimEnd());
            return Task.FromResult(true);
        }

        public Task<bool> OpenBrowser(string url, Abstractions.BrowserOptions options = null)
        {
            DeviceLog.Report($"Browser: {url}");
            return Task.FromResult(true);
        }
    }

    public static class CrossShare
    {
        static readonly Lazy<Abstractions.IShare> _implementation = new Lazy<Abstractions.IShare>(() => new ShareImplementation());

        public static Abstractions.IShare Current => _implementation.Value;
    }
}
