/*
 * Hands feedback text, an app-share message or a browser navigation to the cross-platform share
 * plugin, one tap handler per action. Both share handlers leave one social posting target out of
 * the chooser. The store link used for sharing and for checking for updates comes from GetAppLink,
 * which picks it by runtime platform. The community and update handlers open the browser with the
 * same red bar and white control tint.
 */
using MiniPOS.ViewModels;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutMiniPOSView : ContentPage
    {
        public AboutMiniPOSView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A direct cast, so a BindingContext of any other type throws InvalidCastException, while
        /// an unset BindingContext yields null.
        /// </summary>
        public AboutMiniPOSViewModel Context => (AboutMiniPOSViewModel)BindingContext; 

        private void OnTapSendFeedbackTapped(object sender, System.EventArgs e)
        {
            CrossShare.Current.Share(new ShareMessage
            {
                Text = MiniPOS.Resources.Texts.AppResources.FeedbackContent,
                Title = MiniPOS.Resources.Texts.AppResources.FeedbackTitle
            },
            new ShareOptions
            {
                ChooserTitle = MiniPOS.Resources.Texts.AppResources.SendFeedback,
                ExcludedUIActivityTypes = new ShareUIActivityType[]
                {
                    ShareUIActivityType.PostToFacebook
                }
            });
        }

        string GetAppLink()
        {
            // Starts empty so that platforms matching neither case get an empty string back rather
            // than null.
            string result = string.Empty;
            // Only the Android and iOS cases build a link; each inserts its platform's identifier
            // from SystemConstant into that store's page address.
            switch(Device.RuntimePlatform)
            {
                case Device.Android:
                    result = $"https://play.google.com/store/apps/details?id={SystemConstant.ANDROID_PACKAGE}";
                    break;
                case Device.iOS:
                    result = $"https://apps.apple.com/vn/app/perfect-real/id{SystemConstant.IOS_APP_ID}";
                    break;
            }

            return result;
        }

        private void OnTapShareAppTapped(object sender, System.EventArgs e)
        {
            CrossShare.Current.Share(new ShareMessage
            {
                Text = MiniPOS.Resources.Texts.AppResources.ShareLink,
                Title = MiniPOS.Resources.Texts.AppResources.ShareAppPos,
                Url = GetAppLink()
            },
            new ShareOptions
            {
                ChooserTitle = MiniPOS.Resources.Texts.AppResources.ShareAppVia,
                ExcludedUIActivityTypes = new ShareUIActivityType[]
                {
                    ShareUIActivityType.PostToFacebook
                }
            });
        }

        private void OnTapCommunityTapped(object sender, System.EventArgs e)
        {
            // ShareColor takes red, green and blue components, so (200, 0, 0) is a dark red and
            // (255, 255, 255) is white.
            CrossShare.Current.OpenBrowser(SystemConstant.FACE_BOOK_PAGE_LINK, new BrowserOptions
            {
                SafariBarTintColor = new ShareColor(200, 0, 0),
                SafariControlTintColor = new ShareColor(255, 255, 255),
                ChromeToolbarColor = new ShareColor(200, 0, 0)
            });
        }

        private void OnTapCheckforUpdateTapped(object sender, System.EventArgs e)
        {
            // Checking for updates just opens this platform's store page for the app, reusing the
            // same link the share action sends.
            CrossShare.Current.OpenBrowser(GetAppLink(), new BrowserOptions
            {
                SafariBarTintColor = new ShareColor(200, 0, 0),
                SafariControlTintColor = new ShareColor(255, 255, 255),
                ChromeToolbarColor = new ShareColor(200, 0, 0)
            });
        }
    }
}
