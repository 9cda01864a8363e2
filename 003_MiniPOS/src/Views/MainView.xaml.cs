/*
 * Code-behind for the main sales screen of a point-of-sale app. It forwards taps, swipes, search
 * text and scan results to the MainViewModel taken from BindingContext, and builds the item
 * templates for the product grid and the sale-item list in code. Barcode scanning first checks or
 * requests camera permission, then pushes a ZXing scanner page whose result is written back to the
 * view model. Messaging-center subscriptions let other code return to the root page or focus the
 * search bar. The hardware back button is always intercepted and replaced by a confirmation dialog
 * before the app closes.
 */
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
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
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
        /// <summary>
        /// The cast runs on every access, so every handler below needs BindingContext to be a
        /// MainViewModel: another type throws InvalidCastException, and a null context fails at the
        /// first member access.
        /// </summary>
        public MainViewModel Context => (MainViewModel)BindingContext;
        public MainView()
        {
            InitializeComponent();
            // The product grid gets a factory that builds a fresh cell through LoadProductTemplate
            // for each item. The sale list's DataTemplate is created once here and wraps its own
            // factory lambda.
            productList.ItemTemplate = new DataTemplate(LoadProductTemplate);
            listView.ItemTemplate = CreateSalesItemTemplate();

            // Unsubscribing first removes any subscription this page already holds for the
            // message, so the subscription below leaves at most one handler for this page and
            // message.
            MessagingCenter.Unsubscribe<string>(this, AppSettings.Settings.ZXingRequestCameraFailed);
            MessagingCenter.Subscribe<string>(this, AppSettings.Settings.ZXingRequestCameraFailed, arg =>
            {
                // A camera-request failure pops everything down to the root page, which also
                // removes a scanner page pushed by ScanCustomOverlayAsync. The returned task is
                // not awaited.
                Navigation.PopToRootAsync();
            });

            MessagingCenter.Unsubscribe<string>(this, AppSettings.Settings.SearchBarFocus);
            MessagingCenter.Subscribe<string>(this, AppSettings.Settings.SearchBarFocus, arg => {
                // The IsFocused check means a repeated message does nothing while the search bar
                // already has focus.
                if (!Trazenje.IsFocused)
                {
                    Trazenje.Focus();
                }
            });
        }

        async void Handle_Refreshing(object sender, EventArgs e)
        {
            // The refresh indicator is switched on before the load and off after it. An exception
            // from LoadProducts skips the reset and leaves the handler, which is async void.
            Context.IsRefreshing = true;
            await Context.LoadProducts();
            Context.IsRefreshing = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // On tablets the page sends an "AllowLandscape" message with itself as sender and
            // opens the list panel. InitializeAsync runs on every appearance, including the return
            // from the scanner or any other pushed page.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                MessagingCenter.Send(this, "AllowLandscape");
                Context.ListVisible = true;
            }
            await Context.InitializeAsync(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The dialog cannot be awaited here, so it is queued on the main thread. Returning
            // true at once always cancels the default back action.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Izlaz iz programa?", "Da li ste sigurni da želite izlaz iz prodaje, sve stavke računa će biti poništene.",
                    "Da", "Ne"))
                {
                    // Only the "Da" answer leads here. The close service is looked up at that
                    // moment, and the null-conditional call does nothing when no ICloseApplication
                    // implementation is registered.
                    base.OnBackButtonPressed();
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                }
            });

            return true;
        }

        async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace-only text, such as after the bar is cleared, starts no search.
            // Any other text is stored as ScannedText before the search runs, so the search reads
            // the new value.
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                Context.ScannedText = e.NewTextValue;
                await Context.SearchProductWhenScan();
            }
        }

        async void ProductList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The 100 ms vibration fires on every tap, even when the tapped item is not a Product.
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
            
            Product product = e.ItemData as Product;

            if (product != null)
            {
                await Context.AddProductToSaleOrders(product);
                // The selection is cleared only after the product has been added to the sale.
                productList.SelectedItem = null;
            }
        }

        public async void ScanBarcode(object sender, EventArgs e)
        {
            // If the status is not Granted, an explanation dialog may be shown before the system
            // request. The scanner opens only when the final status, checked or requested, is
            // Granted.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                {
                    await Context.ShowCamErrorDialog();
                }

                status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (status == PermissionStatus.Granted)
            {
                // ScanCustomOverlayAsync is async void, so this call is not awaited and
                // ScanBarcode returns before the scanner page has been pushed.
                ScanCustomOverlayAsync();
            }
        }

        public async void ScanCustomOverlayAsync()
        {
            var overlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = true,
                BottomText = MiniPOS.Resources.Texts.AppResources.BarcodeScannerMessage,
                TopText = MiniPOS.Resources.Texts.AppResources.OnOffFlash
            };

            overlay.BindingContext = overlay;

            var scanPage = new ZXingScannerPage(options: BarcodeSettings.GetOptions(), customOverlay: overlay)
            {
                Title = MiniPOS.Resources.Texts.AppResources.ScannerTitle
            };

            // Scanning is stopped first so that later frames raise no further results. The
            // navigation pop and the view-model update are marshalled to the main thread. Unlike
            // SearchBar_OnTextChanged, this sets ScannedText without calling
            // SearchProductWhenScan.
            scanPage.OnScanResult += (result) =>
            {
                scanPage.IsScanning = false;
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    Context.ScannedText = result.Text;

                });

            };
            await Navigation.PushAsync(scanPage);

            // The flash handler is attached only after the push has completed. Each tap toggles
            // the torch.
            overlay.FlashButtonClicked += (sender, e) =>
            {
                scanPage.ToggleTorch();
            };
        }
        
        public async void GotoSaleOrder(object sender, EventArgs e)
        {
            // The order snapshot holds whatever the view model has at the moment of the tap: the
            // sale items, the selected customer and the selected operator.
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
            // A selection opens the item-adjust view for the first newly added product, while a
            // tap on the same grid adds the product to the sale.
            if (e.AddedItems != null)
            {
                var firstProd = e.AddedItems.FirstOrDefault();
                Product product = firstProd as Product;

                if (product != null)
                {
                    await Context.OpenItemAdjust(product);
                    productList.SelectedItem = null;
                }
            }
        }

        private void Handle_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // ItemIndex is -1 while a swipe is in progress and is set to the swiped row once the
            // swipe ends.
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
            // The menu item toggles the list panel, the same effect as a left swipe.
            Context.ListVisible = !Context.ListVisible;
        }

        private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            // A left swipe toggles the panel, a right swipe always hides it, and other directions
            // are ignored.
            switch (e.Direction)
            {
                case SwipeDirection.Left:
                    Context.ListVisible = !Context.ListVisible;
                    break;
                case SwipeDirection.Right:
                    Context.ListVisible = false;
                    break;
            }
        }

        private async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.ItemData != null)
            {
                ProductInSaleOrder saleItem = e.ItemData as ProductInSaleOrder;
                if (saleItem != null)
                {
                    await Context.UpdateItemAsync(saleItem);
                }
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The current item is turned into its position in ProductInSaleOrders. An item that is
            // not in that collection leaves ItemIndex unchanged, because the null check fails for
            // non-ProductInSaleOrder items and IndexOf returns -1 for missing ones.
            ProductInSaleOrder product = listView.CurrentItem as ProductInSaleOrder;

            if (product != null)
            {
                var index = Context.ProductInSaleOrders.IndexOf(product);
                Context.ItemIndex = index;
            }
        }

        private void listView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                // A list selection marks the row the same way as TapGestureRecognizer_Tapped, by
                // the item's index in ProductInSaleOrders.
                var firstProd = e.AddedItems?.FirstOrDefault();
                ProductInSaleOrder product = firstProd as ProductInSaleOrder;

                if (product != null)
                {
                    var index = Context.ProductInSaleOrders.IndexOf(product);
                    Context.ItemIndex = index;
                }
            }
        }

        /// <summary>
        /// Each member carries a StringValue attribute holding its display label.
        /// </summary>
        private enum FILTER
        {
            [StringValue("Alfabetski rastući")]
            CategoryNameAsc,
            [StringValue("Alfabetski padajući")]
            CategoryNameDesc,
            [StringValue("Rastuća")]
            GroupNameAsc,
            [StringValue("Padajuća")]
            GroupNameDesc
        }

        /// <summary>
        /// Each product cell gets its own NameScope, so the name "label" registered below belongs
        /// to that cell alone and does not clash across cells. The content rows split the height
        /// 1:3:2, so 60 units of height give rows of 10, 30 and 20.
        /// </summary>
        private object LoadProductTemplate()
        {
            var root = new Grid
            {
                Margin = new Thickness(2),
                HeightRequest = 66
            };
            var nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);

            var frame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 6f,
                HasShadow = false,
                IsClippedToBounds = true
            };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-White");
            frame.SetDynamicResource(Frame.BorderColorProperty, "Gray-300");

            var content = new Grid
            {
                Padding = new Thickness(8),
                RowSpacing = 0
            };
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(header, 0);
            var headerTap = new TapGestureRecognizer();
            // The binding source is productList, so the command comes from the list's view model
            // and not from the cell's product. The parameter "." passes that product. The header
            // and the menu label invoke the same command.
            headerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewProductCommand", source: productList));
            headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            header.GestureRecognizers.Add(headerTap);

            var priceLabel = new Label
            {
                Style = (Style)FindTemplateResource("ProductPriceStyle")
            };
            priceLabel.SetBinding(Label.TextProperty, new Binding("PriceStr"));
            header.Children.Add(priceLabel);

            var menuLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "\uF141",
                TextColor = (Color)FindTemplateResource("colAcc"),
                VerticalTextAlignment = TextAlignment.Center,
                StyleId = "label"
            };
            ((INameScope)nameScope).RegisterName("label", menuLabel);
            var menuTap = new TapGestureRecognizer();
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewProductCommand", source: productList));
            menuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            menuLabel.GestureRecognizers.Add(menuTap);
            // The icon font is chosen per platform. Any platform other than Android or iOS falls
            // back to the default font.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    menuLabel.FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Solid";
                    break;
                case Device.iOS:
                    menuLabel.FontFamily = "Font Awesome 5 Free";
                    break;
                default:
                    menuLabel.FontFamily = null;
                    break;
            }
            header.Children.Add(menuLabel);
            content.Children.Add(header);

            var image = new CachedImage
            {
                Margin = new Thickness(20, 5, 20, 5),
                Aspect = Aspect.AspectFill,
                CacheType = CacheType.Memory,
                DownsampleToViewSize = true,
                HeightRequest = 110,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("picture_icon.png"),
                TransformPlaceholders = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(image, 1);
            image.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-200");
            // Image visibility follows a flag on the list parent's binding context. The image
            // bytes go through the ByteArrayToImage converter and are cached only in memory.
            image.SetBinding(VisualElement.IsVisibleProperty, new Binding("Parent.BindingContext.IsEnableDisplayProductImage", source: productList));
            image.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)FindTemplateResource("ByteArrayToImage")));
            content.Children.Add(image);

            var nameLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = (string)FindTemplateResource("PoppinsRegular"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 18 : 14,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 3,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // LineHeight is set only on Android and iOS. Other platforms keep the label default.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    nameLabel.LineHeight = 0.8;
                    break;
                case Device.iOS:
                    nameLabel.LineHeight = 1.0;
                    break;
            }
            Grid.SetRow(nameLabel, 1);
            // On tablets the name shares row 1 with the image. On phones it spans rows 1 and 2.
            Grid.SetRowSpan(nameLabel, Device.Idiom == TargetIdiom.Tablet ? 1 : 2);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLabel.SetDynamicResource(Label.TextColorProperty, "colPrim");
            content.Children.Add(nameLabel);

            frame.Content = content;
            root.Children.Add(frame);
            return root;
        }

        /// <summary>
        /// The page's own resources are searched first, then the application's. A key found in
        /// neither makes the indexer throw KeyNotFoundException. Unlike SetDynamicResource, the
        /// value is read once, when the cell is built.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each sale row is a frame with a 1-unit top margin. The columns split the width
        /// 0.55:0.20:0.25, so a 400-wide row gets columns of 220, 80 and 100. The details line
        /// joins the unit name, the literal " cijena: " and the price, and a quantity of 3 is shown
        /// as "x 3".
        /// </summary>
        private DataTemplate CreateSalesItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListedItemLabelStyle");
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var unitSpan = new Span();
                unitSpan.SetBinding(Span.TextProperty, "UnitName");

                var priceSpan = new Span();
                // The price span takes its font and colour from dynamic resources, so it follows
                // later changes to "NunitoBold" and "GreenColor".
                priceSpan.SetDynamicResource(Span.FontFamilyProperty, "NunitoBold");
                priceSpan.SetBinding(Span.TextProperty, "PriceStr");
                priceSpan.SetDynamicResource(Span.TextColorProperty, "GreenColor");

                var formatted = new FormattedString();
                formatted.Spans.Add(unitSpan);
                formatted.Spans.Add(new Span { Text = " cijena: " });
                formatted.Spans.Add(priceSpan);

                var detailsLabel = new Label();
                detailsLabel.SetDynamicResource(Label.FontSizeProperty, "MidMediumSize");
                detailsLabel.SetDynamicResource(VisualElement.StyleProperty, "ListedItemLabelStyle");
                detailsLabel.FormattedText = formatted;

                var infoStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(infoStack, 0);
                infoStack.Children.Add(nameLabel);
                infoStack.Children.Add(detailsLabel);

                var quantityLabel = new Label();
                Grid.SetColumn(quantityLabel, 1);
                quantityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListedPriceLabelStyle");
                quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "x {0}");

                var totalLabel = new Label();
                Grid.SetColumn(totalLabel, 2);
                totalLabel.SetDynamicResource(VisualElement.StyleProperty, "ListedPriceLabelStyle");
                totalLabel.SetBinding(Label.TextProperty, "TotalPriceStr");

                // The row background is a fixed white and does not come from a dynamic resource
                // like the labels' styles.
                var itemGrid = new Grid
                {
                    BackgroundColor = Color.White,
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.55, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.20, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) });
                itemGrid.Children.Add(infoStack);
                itemGrid.Children.Add(quantityLabel);
                itemGrid.Children.Add(totalLabel);

                return new Frame
                {
                    Margin = new Thickness(0, 1, 0, 0),
                    Padding = new Thickness(0),
                    Content = itemGrid
                };
            });
        }
    }
}
