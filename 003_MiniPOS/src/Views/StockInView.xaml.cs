/*
 * Code-behind for the stock-in page, which hands its UI events to the StockInViewModel set as
 * BindingContext. Product lookup is driven by text typed in the search bar or by a ZXing camera
 * scan, and both routes go through the view model's ScannedText. Category changes and
 * pull-to-refresh start view-model searches on the thread pool without waiting for them. Tapped
 * products are added to the purchase order, selected products open the adjustment flow, and a
 * camera-failure message pops navigation back to the root page.
 */
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.UserControls;
using MiniPOS.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Vibrate;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace MiniPOS.Views
{
    public partial class StockInView : ContentPage
    {
        #region Properties

        /// <summary>
        /// A plain cast, so it is null when no BindingContext is set and throws
        /// InvalidCastException when the context is any other type.
        /// </summary>
        public StockInViewModel Context => (StockInViewModel)BindingContext;

        #endregion Properties

        #region Constructor

        public StockInView()
        {
            InitializeComponent();
            MessagingCenter.Unsubscribe<string>(this, Settings.ZXingRequestCameraFailed);
            // Any string message sent under ZXingRequestCameraFailed pops the whole stack to the
            // root page; the PopToRootAsync task is started but not awaited.
            MessagingCenter.Subscribe<string>(this, Settings.ZXingRequestCameraFailed, (arg) =>
            {
                Navigation.PopToRootAsync();
            });
        }

        #endregion Constructor

        #region Overrides

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including when the page shows again after the scanner page
            // is popped, and always passes null.
            await Context.InitializeAsync(null);
        }

        #endregion Overrides

        #region Methods

        //Barkodu gettirir ve urunleri filtreler
        async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace text does not search, so clearing the bar keeps the previous
            // ScannedText and filter.
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                Context.ScannedText = e.NewTextValue;
                await Context.SearchProductWhenScan();
            }
        }

        void ProductList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Vibrates for 100 ms on every tap, even when ItemData is not a Product.
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
            var selectedItem = e.ItemData as Product;
            if (selectedItem != null)
            {
                Context.AddProductToPurchaseOrders(selectedItem);
                productList.SelectedItem = null;
            }
        }

        //Secilen karegori bilgisine gore asenkron olarak urunleri filtreler
        private void Category_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Assumes the sender is a FilterPicker; a null or non-Category selection is ignored.
            var selectItem = (sender as FilterPicker).SelectedItem as Category;

            if (selectItem != null)
            {
                Context.SelectedCategory = selectItem;
                // The search runs on the thread pool and the task is discarded, so the handler
                // returns at once and any exception from SearchProduct is not observed here.
                _ = Task.Run(async () =>
                {
                    await Context.SearchProduct();
                });
            }
        }

        //Kameradan barkod taratir
        public async void ScanBarcode(object sender, System.EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();

            // Permission is requested only when not already granted; any final status other than
            // Granted ends silently without opening the scanner.
            if (status != PermissionStatus.Granted)
            {
                status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (status == PermissionStatus.Granted)
            {
                // Declared async void, so this call starts the scanner flow without being awaited.
                ScanContinuouslyAsync();
            }
        }

        public async void ScanContinuouslyAsync()
        {
            ZXingDefaultOverlay overlay = new ZXingDefaultOverlay { ShowFlashButton = true, BottomText = AppResources.BarcodeScannerMessage, TopText = AppResources.OnOffFlash };
            // The overlay binds to its own properties, which drive its texts and flash button.
            overlay.BindingContext = overlay;

            ZXingScannerPage scanPage = new ZXingScannerPage(BarcodeSettings.GetOptions(), overlay)
            {
                Title = AppResources.ScannerTitle
            };

            // Scanning is turned off at the first result so no further results arrive, then the
            // page is popped and the text is stored on the main thread.
            scanPage.OnScanResult += (result) =>
            {
                DependencyService.Get<ISoundService>().PlayAudioFile("scanner_sound.mp3");
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    Context.ScannedText = result.Text;
                });
            };

            await Navigation.PushAsync(scanPage);

            // The flash handler is attached only after the scanner page push has completed.
            overlay.FlashButtonClicked += (s, ed) =>
            {
                scanPage.ToggleTorch();
            };
        }

        public async void GotoPurchaseOrder(object sender, System.EventArgs e)
        {
            // Passes the view model's current product list and supplier as they stand at this
            // moment.
            await Context.GotoPurchaseOrderAsync(new Models.PurchaseOrderInfo
            {
                ProductInPurchaseOrder = Context.ProductInPurchaseOrders,
                SelectedSupplier = Context.SelectedSupplier
            });
        }

        private void Handle_Refreshing(object sender, System.EventArgs e)
        {
            // The load runs off the UI thread, and IsRefreshing is set before the load and cleared
            // after it.
            _ = Task.Run(async () =>
            {
                Context.IsRefreshing = true;
                await Context.LoadProducts();
                Context.IsRefreshing = false;
            });
        }

        private async void ProductList_SelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            // Only the first newly added item is used; anything that is not a Product is ignored.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var product = e.AddedItems[0] as Product;
                if (product != null)
                {
                    await Context.OpenItemAdjust(product);
                    productList.SelectedItem = null;
                }
            }
        }

        #endregion Methods
    }
}
