/*
 * Runs the product management page. It passes search text, pull-to-refresh and swipe positions to
 * a ProductsViewModel taken from the binding context, and opens a camera barcode scanner whose
 * result is written into the view model's ScannedText. The view model must be bound before any
 * handler runs, because Context casts BindingContext. A camera-failure message pops navigation
 * back to the root page.
 */
using MiniPOS.AppSettings;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Managements;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Vibrate;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace MiniPOS.Views.Managements
{
    public partial class ProductsView : ContentPage
    {
        public ProductsView()
        {
            InitializeComponent();

            pullToRefresh.Refreshing += async (sender, e) =>
            {
                // Keeps the spinner visible until SearchProduct finishes, then hides it.
                pullToRefresh.IsRefreshing = true;
                await Context.SearchProduct();
                pullToRefresh.IsRefreshing = false;
            };

            // Removing any existing subscription for this instance first keeps the pop-to-root
            // handler from being registered twice.
            MessagingCenter.Unsubscribe<string>(this, Settings.ZXingRequestCameraFailed);
            MessagingCenter.Subscribe<string>(this, Settings.ZXingRequestCameraFailed, (arg) =>
            {
                Navigation.PopToRootAsync();
            });
        }

        /// <summary>
        /// The direct cast throws if BindingContext holds another type.
        /// </summary>
        public ProductsViewModel Context => (ProductsViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Initialization is awaited before the list control is handed over, so the view model
            // receives ListView only after InitializeAsync completes.
            await Context.InitializeAsync(null);
            Context.ListView = listView;
            // Closes any item left swiped open when the page reappears.
            listView?.ResetSwipe(false);
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The query runs on every keystroke, with ScannedText serving as the search term.
            Context.ScannedText = e.NewTextValue;

            await Context.SearchProduct();
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // While a swipe is in progress, -1 marks that no item is selected. The index is
            // restored when the swipe ends.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            Context.ItemIndex = e.ItemIndex;
        }

        public async void ScanBarcode(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();

            // The request is made only when permission is not already granted. The rationale
            // answer is ignored.
            if (status != PermissionStatus.Granted)
            {
                // Ask For Permission
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
                status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (status == PermissionStatus.Granted)
            {
                // Not awaited, because ScanAsync is async void.
                ScanAsync();
            }
        }

        public async void ScanAsync()
        {
            var overlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = true,
                BottomText = AppResources.BarcodeScannerMessage,
                TopText = AppResources.OnOffFlash
            };

            overlay.BindingContext = overlay;

            var scanPage = new ZXingScannerPage(BarcodeSettings.GetOptions(), overlay)
            {
                Title = AppResources.ScannerTitle
            };

            // Subscribe for scanning result
            scanPage.OnScanResult += (result) =>
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                // Stops the scanner so further reads don't fire before the page closes.
                scanPage.IsScanning = false;

                // Runs the property update and the page pop on the main thread, where navigation
                // must happen.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Context.ScannedText = result.Text;
                    await Navigation.PopAsync();
                });
            };

            overlay.FlashButtonClicked += (s, ed) =>
            {
                scanPage.ToggleTorch();
            };

            await Navigation.PushAsync(scanPage);
        }
    }
}
