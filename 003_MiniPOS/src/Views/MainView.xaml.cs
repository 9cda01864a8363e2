using System;
using System.Linq;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Interfaces;
using MiniPOS.Models;
using MiniPOS.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Vibrate;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;
using SwipeEndedEventArgs = Syncfusion.ListView.XForms.SwipeEndedEventArgs;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage
    {
        public MainViewModel Context => (MainViewModel)BindingContext;
        public MainView()
        {
            InitializeComponent();

            // Removing any earlier registration first keeps this page instance subscribed only
            // once, so the handler does not fire twice.
            MessagingCenter.Unsubscribe<string>(this, AppSettings.Settings.ZXingRequestCameraFailed);
            MessagingCenter.Subscribe<string>(this, AppSettings.Settings.ZXingRequestCameraFailed, arg =>
            {
                Navigation.PopToRootAsync();
            });

            MessagingCenter.Unsubscribe<string>(this, AppSettings.Settings.SearchBarFocus);
            MessagingCenter.Subscribe<string>(this, AppSettings.Settings.SearchBarFocus, arg => {
                if (!Trazenje.IsFocused)
                {
                    Trazenje.Focus();
                }
            });
        }

        async void Handle_Refreshing(object sender, EventArgs e)
        {
            Context.IsRefreshing = true;
            await Context.LoadProducts();
            Context.IsRefreshing = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // On tablets, landscape is allowed and the sale list is shown from the start.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                MessagingCenter.Send(this, "AllowLandscape");
                Context.ListVisible = true;
            }
            await Context.InitializeAsync(null);
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Izlaz iz programa?", "Da li ste sigurni da želite izlaz iz prodaje, sve stavke računa će biti poništene.",
                    "Da", "Ne"))
                {
                    // This runs later, inside the posted callback, after the user confirms. Its
                    // return value no longer decides whether navigation happens; closing is done
                    // by the call below.
                    base.OnBackButtonPressed();
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                }
            });

            // Returning true cancels the default back navigation. The page is left only after the
            // user confirms in the dialog, and the sale items are dropped then.
            return true;
        }

        async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace text, such as clearing the box, does not start a search.
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                Context.ScannedText = e.NewTextValue;
                await Context.SearchProductWhenScan();
            }
        }

        async void ProductList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
            
            Product product = e.ItemData as Product;

            if (product != null)
            {
                await Context.AddProductToSaleOrders(product);
                // Clearing the selection lets a tap on the same product fire again and add it once
                // more.
                productList.SelectedItem = null;
            }
        }

        public async void ScanBarcode(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            if (status != PermissionStatus.Granted)
            {
                // The explanation dialog appears only when the platform says a rationale should be
                // shown. The system permission request follows either way.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                {
                    await Context.ShowCamErrorDialog();
                }

                status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            // The scanner opens only when permission is granted after the check or the request. A
            // denial simply ends here.
            if (status == PermissionStatus.Granted)
            {
                ScanCustomOverlayAsync();
            }
        }

        public async void ScanCustomOverlayAsync()
        {
            var overlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = true,
                BottomText = MiniPOS.Resources.Texts.AppResources.BarcoreScannerMessage,
                TopText = MiniPOS.Resources.Texts.AppResources.OnOffFlash
            };

            // The default overlay binds its texts and flash button to its own properties.
            overlay.BindingContext = overlay;

            var scanPage = new ZXingScannerPage(options: BarcodeSettngs.GetOptions(), customOverlay: overlay)
            {
                Title = MiniPOS.Resources.Texts.AppResources.ScannerTitle
            };

            scanPage.OnScanResult += (result) =>
            {
                // Scanning stops first so that later frames raise no further results while the
                // scanner page is being popped.
                scanPage.IsScanning = false;
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));

                // ZXing raises OnScanResult off the UI thread, so navigation and the bound
                // property change are posted to the main thread. The pop comes first so the
                // scanned text lands once this page is back on top.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    Context.ScannedText = result.Text;

                });

            };
            await Navigation.PushAsync(scanPage);

            overlay.FlashButtonClicked += (sender, e) =>
            {
                scanPage.ToggleTorch();
            };
        }
        
        public async void GotoSaleOrder(object sender, EventArgs e)
        {
            // The current items, customer and operator are passed together to checkout.
            OrderInfo orderInfo = new OrderInfo()
            {
                ProductInSaleOrder = Context.ProductInSaleOrders,
                SelectedCustomer = Context.SelectedCustomer,
                SelectedOperater = Context.SelectedOperater
            };

            await Context.GotoSaleOrderAsync(orderInfo);
        }

        async void ProductList_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                var firstProd = e.AddedItems[0];
                Product product = firstProd as Product;

                if (product != null)
                {
                    await Context.OpenItemAdjust(product);
                    // Clearing the selection lets the same product be selected again later to
                    // reopen the adjust view.
                    productList.SelectedItem = null;
                }
            }
        }

        private void Handle_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // The index is -1 while a swipe is in progress, and it is set to the swiped row when
            // the swipe ends.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            Context.ItemIndex = e.ItemIndex;
        }

        private async void DepozitPlus(object sender, EventArgs e)
        {
            await Context.OpenDepositView();
        }

        private void MenuItemLista_Clicked(object sender, EventArgs e)
        {
            Context.ListVisible = !Context.ListVisible;
        }

        private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            switch (e.Direction)
            {
                case SwipeDirection.Left:
                    // A left swipe toggles the sale list.
                    Context.ListVisible = !Context.ListVisible;
                    break;
                case SwipeDirection.Right:
                    // A right swipe always hides the list.
                    Context.ListVisible = false;
                    break;
            }
        }

        private async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.ItemData != null)
            {
                ProductInSaleOrder itemCategory = e.ItemData as ProductInSaleOrder;
                if (itemCategory != null)
                {
                    await Context.UpdateItemAsync(itemCategory);
                }
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ProductInSaleOrder product = listView.CurrentItem as ProductInSaleOrder;

            if (product != null)
            {
                // IndexOf gives -1 when the item is not in ProductInSaleOrders.
                var index = Context.ProductInSaleOrders.IndexOf(product);
                Context.ItemIndex = index;
            }
        }

        private void listView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                var firstProd = e.AddedItems?.FirstOrDefault();
                ProductInSaleOrder product = firstProd as ProductInSaleOrder;

                if (product != null)
                {
                    var index = Context.ProductInSaleOrders.IndexOf(product);
                    Context.ItemIndex = index;
                }
            }
        }
    }
}
