/*
 * Shows an inventory list from an InventoryViewModel, reloads stock balances on pull-to-refresh or
 * search text change, and lets the user scan a barcode into the view model. List rows are built in
 * code by a template factory that binds product name, unit name and a quantity spinner to each
 * item. Scanning checks camera permission, asks for it if needed, then pushes a ZXing scanner page
 * that writes the result to ScannedText and pops back. A messaging subscription pops to the root
 * page when the camera request fails. Context casts BindingContext, so BindingContext must be an
 * InventoryViewModel before any handler runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF = Xamarin.Forms;
using MiniPOS.ViewModels;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZXing;
using Plugin.Vibrate;
using MiniPOS.AppSettings;
using Syncfusion.ListView.XForms;
using MiniPOS.Entity;
using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using NumericUpDown = Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryView : ContentPage
    {
        public InventoryView()
        {
            InitializeComponent();
            // The factory method is called once for each row the list creates, so every row gets
            // its own controls and bindings.
            productList.ItemTemplate = new DataTemplate(LoadInventoryItemTemplate);

            // Unsubscribing first keeps this page registered at most once for the camera-failure
            // message.
            MessagingCenter.Unsubscribe<string>(this, Settings.ZXingRequestCameraFailed);
            MessagingCenter.Subscribe<string>(this, Settings.ZXingRequestCameraFailed, arg =>
            {
                Navigation.PopToRootAsync();
            });
        }

        private async void Handle_Refreshing(object sender, System.EventArgs e)
        {
            // The flag is raised before the search and lowered only after it completes, so the
            // refresh indicator spans the whole reload.
            Context.IsRefreshing = true;
            await Context.SearchStockBalance();
            Context.IsRefreshing = false;
        }

        /// <summary>
        /// A BindingContext of another type makes this cast throw, and a null one yields null, so
        /// handlers would fail on the next member access.
        /// </summary>
        public InventoryViewModel Context => (InventoryViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including the return from the scanner page.
            await Context.InitializeAsync(null);
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await Context.SearchStockBalance();
        }

        private void ListView_OnItemTapped(object sender, XF.ItemTappedEventArgs e)
        {
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Only Product items are deselected. Other item types keep their selection.
            if (e.SelectedItem is Product)
            {
                productList.SelectedItem = null;
            }
        }

        public async void ScanBarcode(object sender, System.EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            // A permission is requested only when it is not already granted. If the request is
            // refused, nothing more happens.
            if (status != PermissionStatus.Granted)
            {
                status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (status == PermissionStatus.Granted)
            {
                // Not awaited, so any exception from ScanAsync escapes this handler.
                ScanAsync();
            }
        }

        public async void ScanAsync()
        {
            ZXingScannerPage scanPage;
            var customOverlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = true,
                BottomText = AppResources.BarcodeScannerMessage,
                TopText = AppResources.OnOffFlash,
            };

            // The overlay binds to itself so its own text and flash-button properties resolve in
            // its layout.
            customOverlay.BindingContext = customOverlay;

            scanPage = new ZXingScannerPage(BarcodeSettings.GetOptions(), customOverlay)
            {
                Title = AppResources.BarcodeScannerTitle
            };

            scanPage.OnScanResult += (result) =>
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
                // Scanning stops at the first result, so no further results are raised while the
                // page is popped.
                scanPage.IsScanning = false;

                // The scan result is raised off the UI thread, so the property update and
                // navigation are marshalled to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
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

        #region [ TEMPLATES ]

        private View LoadInventoryItemTemplate()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0
            };
            // Row 0 takes the remaining height and row 1 is a 0.5-unit separator strip.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
            // The star widths split the row 65/35. For example, 400 units of width gives 260 to
            // the text and 140 to the spinner.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

            var productStack = new StackLayout
            {
                Margin = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(productStack, 0);
            Grid.SetColumn(productStack, 0);

            var productNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = FindStyle("ProductNameLabelStyle")
            };
            productNameLabel.SetBinding(Label.TextProperty, "Product.Name");
            productStack.Children.Add(productNameLabel);

            var unitStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var unitCaptionLabel = new Label
            {
                Style = FindStyle("ProductUnitLabelStyle"),
                Text = AppResources.Unit
            };
            unitStack.Children.Add(unitCaptionLabel);

            var unitNameLabel = new Label
            {
                Style = FindStyle("ProductUnitLabelStyle")
            };
            unitNameLabel.SetBinding(Label.TextProperty, "Unit.Name");
            unitStack.Children.Add(unitNameLabel);

            productStack.Children.Add(unitStack);
            grid.Children.Add(productStack);

            var quantityUpDown = new NumericUpDown
            {
                Margin = new Thickness(0, 5, 5, 5),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(quantityUpDown, 0);
            Grid.SetColumn(quantityUpDown, 1);
            // The spinner limits Quantity to the range 1 to 100.
            quantityUpDown.SetValue(NumericUpDown.MaximumProperty, 100d);
            quantityUpDown.SetValue(NumericUpDown.MinimumProperty, 1d);
            quantityUpDown.SetBinding(NumericUpDown.ValueProperty, "Quantity");
            grid.Children.Add(quantityUpDown);

            var separator = new BoxView
            {
                HeightRequest = 0.5
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            // A dynamic resource lets the separator colour follow later changes to the "Gray-400"
            // resource.
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
            grid.Children.Add(separator);

            return grid;
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's. Returns null if the key is
        /// missing or its value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }

        #endregion
    }
}
