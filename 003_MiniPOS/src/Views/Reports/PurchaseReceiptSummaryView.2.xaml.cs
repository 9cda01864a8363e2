using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.ViewModels.Reports;
using System.Runtime.CompilerServices;
using MiniPOS.Resources.Texts;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptSummaryView : ContentPage
    {
        public PurchaseReceiptSummaryView()
        {
            InitializeComponent();
            // The view model comes from the locator, and Handle_ItemSelected casts BindingContext
            // back to that type.
            BindingContext = ViewModelLocator.ViewModelLocator.Resolve<PurchaseReceiptSummaryViewModel>();
        }
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ListView raises ItemSelected again with a null item when the selection is cleared,
            // so null is ignored rather than passed to the view model.
            if (e.SelectedItem == null)
                return;

            ((PurchaseReceiptSummaryViewModel)BindingContext).CommandROperation(e.SelectedItem);
        }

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
                ItemTemplate = new DataTemplate(new PurchaseOrderTemplate { root = this }.LoadDataTemplate)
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

        Style CreateLabelStyle(string fontFamilyKey, object textColor, LayoutOptions horizontalOptions, Thickness margin)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource(fontFamilyKey) });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetResource("MediumSize") });
            // A null color adds no setter, so the label keeps its default or inherited text color.
            if (textColor != null)
                style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = textColor });
            style.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = horizontalOptions });
            style.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            style.Setters.Add(new Setter { Property = View.MarginProperty, Value = margin });
            return style;
        }

        object GetResource(string key)
        {
            // Page resources are checked first so the label styles built here can be found, then
            // lookup falls back to application-wide resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

    }
}
