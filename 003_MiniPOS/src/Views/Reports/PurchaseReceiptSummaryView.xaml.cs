/*
 * Builds a purchase receipt report page entirely in code: a date header, a receipt count, a list
 * of purchase orders and a purchases total, all bound to a PurchaseReceiptSummaryViewModel through
 * BindingContext. InitializeComponent registers page-level label styles, then builds the layout.
 * GetResource checks the page's own Resources before the application's. When the page appears, the
 * view model is initialized. Tapping a row clears the selection and asks the view model to open
 * that order's detail.
 */
using MiniPOS.Entity;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Reports;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptSummaryView : ContentPage
    {
        public PurchaseReceiptSummaryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException when BindingContext holds
        /// another type and returns null when none is set.
        /// </summary>
        public PurchaseReceiptSummaryViewModel Context => (PurchaseReceiptSummaryViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not only the first, so returning from the detail page
            // initializes the view model again.
            await Context.InitializeAsync(null);
        }

        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // Clearing SelectedItem above raises ItemSelected a second time with a null item,
            // which this type test ignores. Clearing it also lets the same row be tapped again.
            if (e.SelectedItem is PurchaseOrder selected)
            {
                await Context.GotoPurchaseReceiptDetail(selected);
            }
        }

        /// <summary>
        /// The styles must be added before the layout code, because receiptCountLabel fetches
        /// SummarySubInfoLabelStyle through GetResource. The content rows share stars 0.08, 0.07,
        /// 0.75 and 0.1, which sum to 1.0, plus a one-unit separator. At 601 units of height, the
        /// list therefore gets 0.75 × 600 = 450.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("SummaryHeaderLabelStyle", CreateLabelStyle("NunitoRegular", GetResource("BlackColor"), LayoutOptions.Start, new Thickness(10, 0, 0, 0)));
            Resources.Add("SummarySubInfoLabelStyle", CreateLabelStyle("NunitoRegular", GetResource("colPrim"), LayoutOptions.Start, new Thickness(16, 0, 0, 0)));
            Resources.Add("ListedItemLabelStyle", CreateLabelStyle("PoppinsRegular", Color.Black, LayoutOptions.Start, new Thickness(10, 0, 0, 0)));
            Resources.Add("MainPriceLabelStyle", CreateLabelStyle("NunitoRegular", null, LayoutOptions.End, new Thickness(0)));
            Resources.Add("SubPriceLabelStyle", CreateLabelStyle("NunitoRegular", Color.Gray, LayoutOptions.End, new Thickness(0)));

            Title = AppResources.PurchaseReceiptReport;
            SetValue(MiniPOS.ViewModels.Base.ViewModelLocator.AutoWireViewModelProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "MainWrapperBackgroundColor");

            var headerLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoRegular"),
                FontSize = (double)GetResource("MediumSize"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)GetResource("BlackColor"),
                VerticalOptions = LayoutOptions.Center
            };
            headerLabel.SetBinding(Label.TextProperty, "HeaderName");

            var headerFrame = new Frame
            {
                Padding = new Thickness(15, 0, 15, 0),
                BackgroundColor = (Color)GetResource("GrayColor"),
                HasShadow = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Image
                        {
                            HeightRequest = 24,
                            Source = "calendar_icon.png",
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 24
                        },
                        headerLabel
                    }
                }
            };
            Grid.SetRow(headerFrame, 0);

            var receiptCountLabel = new Label
            {
                Style = (Style)GetResource("SummarySubInfoLabelStyle")
            };
            receiptCountLabel.SetBinding(Label.TextProperty, new Binding("NumberOfPurchaseOrder", stringFormat: AppResources.NoOfReceipt));
            Grid.SetRow(receiptCountLabel, 1);

            var separator = new BoxView
            {
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(separator, 2);

            var purchaseOrderList = new ListView
            {
                Margin = new Thickness(0),
                RowHeight = 100,
                SeparatorColor = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? (Color)GetResource("ListSeparator")
                    : default(Color),
                ItemTemplate = PurchaseReceiptTemplate
            };
            purchaseOrderList.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainWrapperBackgroundColor");
            purchaseOrderList.ItemSelected += Handle_ItemSelected;
            purchaseOrderList.SetBinding(ListView.ItemsSourceProperty, "PurchaseOrders");
            Grid.SetRow(purchaseOrderList, 3);

            var totalLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoRegular"),
                FontSize = (double)GetResource("MidMediumSize"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = AppResources.TotalPurchases,
                TextColor = (Color)GetResource("BlackTextColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(totalLabel, 0);

            var totalValueLabel = new Label
            {
                FontFamily = (string)GetResource("NunitoBold"),
                FontSize = (double)GetResource("MediumSize"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)GetResource("colAcc"),
                VerticalTextAlignment = TextAlignment.Center
            };
            totalValueLabel.SetBinding(Label.TextProperty, "InboundFeeStr");
            Grid.SetColumn(totalValueLabel, 1);

            var totalsGrid = new Grid
            {
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }
                },
                Children = { totalLabel, totalValueLabel }
            };

            var totalsWrapper = new Grid
            {
                Children = { totalsGrid }
            };
            totalsWrapper.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-100");
            Grid.SetRow(totalsWrapper, 4);

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.08, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.07, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = new GridLength(0.75, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) }
                },
                Children = { headerFrame, receiptCountLabel, separator, purchaseOrderList, totalsWrapper }
            };
            Grid.SetRow(contentGrid, 0);

            Content = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { contentGrid }
            };
        }

        /// <summary>
        /// A null textColor, as passed for MainPriceLabelStyle, adds no TextColor setter, so such
        /// labels keep their default color. Every style gets the MediumSize font and vertical
        /// centering.
        /// </summary>
        Style CreateLabelStyle(string fontFamilyKey, object textColor, LayoutOptions horizontalOptions, Thickness margin)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource(fontFamilyKey) });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetResource("MediumSize") });
            if (textColor != null)
                style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = textColor });
            style.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = horizontalOptions });
            style.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            style.Setters.Add(new Setter { Property = View.MarginProperty, Value = margin });
            return style;
        }

        /// <summary>
        /// When the key is in neither dictionary, the application ResourceDictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each read builds a new DataTemplate, and the ListView calls CreatePurchaseReceiptCell
        /// for every cell it creates.
        /// </summary>
        private DataTemplate PurchaseReceiptTemplate => new DataTemplate(CreatePurchaseReceiptCell);

        /// <summary>
        /// The 0.6 and 0.4 star columns split the width after 32 units of side padding. On a
        /// 360-wide list, that gives 196.8 and 131.2.
        /// </summary>
        private ViewCell CreatePurchaseReceiptCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(16, 5, 16, 5),
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

            var orderNumberLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoBold"),
                FontSize = GetResource<double>("MediumSize"),
                TextColor = GetResource<Color>("BlackTextColor")
            };
            orderNumberLabel.SetBinding(Label.TextProperty, "PurchaseOrderNumber");
            // Children.Add takes the column before the row, so (1, 0) puts the total in the right
            // column of the first row.
            grid.Children.Add(orderNumberLabel, 0, 0);

            var supplierLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoRegular"),
                FontSize = GetResource<double>("MediumSize")
            };
            supplierLabel.SetBinding(Label.TextProperty, "Supplier.Name");
            grid.Children.Add(supplierLabel, 0, 1);

            var orderDateLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoRegular"),
                FontSize = GetResource<double>("MediumSize")
            };
            orderDateLabel.SetBinding(Label.TextProperty, "PurchaseOrderDateValue");
            grid.Children.Add(orderDateLabel, 0, 2);

            var totalLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoBold"),
                FontSize = GetResource<double>("MediumSize"),
                HorizontalOptions = LayoutOptions.End,
                TextColor = GetResource<Color>("colPrim"),
                VerticalOptions = LayoutOptions.Center
            };
            totalLabel.SetBinding(Label.TextProperty, "PurchaseTotalPriceStr");
            grid.Children.Add(totalLabel, 1, 0);

            var paidLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoRegular"),
                FontSize = GetResource<double>("MediumSize"),
                HorizontalOptions = LayoutOptions.End,
                Text = AppResources.Paid,
                VerticalOptions = LayoutOptions.Center
            };
            grid.Children.Add(paidLabel, 1, 1);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// The result is unboxed to T, so a resource stored as an int and read as double throws
        /// InvalidCastException.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
