using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF = Xamarin.Forms;
using MiniPOS.EventConverters;
using MiniPOS.ViewModels;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZXing;
using Plugin.Vibrate;
using MiniPOS.AppSettings;
using Syncfusion.ListView.XForms;
using MiniPOS.Entity;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryView : ContentPage
    {
        public InventoryView()
        {
            InitializeComponent();

            // Unsubscribing first keeps a second InventoryView, or a rebuilt one, from leaving a
            // duplicate handler, so one camera failure never triggers more than one pop per page.
            MessagingCenter.Unsubscribe<string>(this, Settings.ZXingRequestCameraFailed);
            MessagingCenter.Subscribe<string>(this, Settings.ZXingRequestCameraFailed, arg =>
            {
                Navigation.PopToRootAsync();
            });
        }

        private async void Handle_Refreshing(object sender, System.EventArgs e)
        {
            Context.IsRefreshing = true;
            await Context.LoadData();
            Context.IsRefreshing = false;
        }

        public InventoryViewModel Context => (InventoryViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Context.InitializeAsync(null);
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await Context.SearchStockBalance();
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection right away means tapping the same product again still raises
            // the tap events, and no row stays highlighted.
            if (e.SelectedItem is Product)
            {
                productList.SelectedItem = null;
            }
        }

        public async void ScanBarcode(object sender, System.EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            // Permission is requested only when it is not granted yet; if it is still refused, the
            // scanner is never opened.
            if (status != PermissionStatus.Granted)
            {
                status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (status == PermissionStatus.Granted)
            {
                ScanAsync();
            }
        }

        public async void ScanAsync()
        {
            ZXingScannerPage scanPage;
            var customOverlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = true,
                BottomText = Resources.Texts.AppResources.BarcoreScannerMessage,
                TopText = Resources.Texts.AppResources.OnOffFlash,
            };

            // The overlay is its own binding context, so its flash button and texts bind to the
            // properties set above.
            customOverlay.BindingContext = customOverlay;

            scanPage = new ZXingScannerPage(BarcodeSettngs.GetOptions(), customOverlay)
            {
                Title = Resources.Texts.AppResources.BarcodeScannerTitle
            };

            scanPage.OnScanResult += (result) =>
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                // Scanning stops before navigating back, because the scanner can report the same
                // barcode several more times before the page closes.
                scanPage.IsScanning = false;

                // OnScanResult can run off the UI thread, so the bound text update and the
                // navigation are sent to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // ScannedText is set before the scanner page is popped, so the search text is
                    // already filled when this page shows again.
                    Context.ScannedText = result.Text;
                    await Navigation.PopAsync();
                });
            };

            customOverlay.FlashButtonClicked += (s, ed) =>
            {
                scanPage.ToggleTorch();
            };

            await Navigation.PushAsync(scanPage);
        }
    }
}
