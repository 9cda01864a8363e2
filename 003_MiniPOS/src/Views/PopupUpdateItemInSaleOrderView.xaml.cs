/*
 * A popup page for editing the quantity, price and discount of one sale-order line, with its whole
 * layout built in code and bound to the view model's ProductInSaleOrder. Each quantity change is
 * checked by the view model and rolled back if rejected. Ok stores the edited product in
 * PopupResult, and Cancel sets IsCancel; both then raise CloseButtonEventHandler so the caller can
 * close the popup.
 */
using System;
using System.Threading.Tasks;
using MiniPOS.Models;
using MiniPOS.ViewModels;
using Plugin.Vibrate;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.PancakeView;


namespace MiniPOS.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupUpdateItemInSaleOrderView : PopupPage
    {

        public ProductInSaleOrder PopupResult { get; set; }

        public bool IsCancel { get; set; }

        public PopupUpdateItemInSaleOrderViewModel Context
        {
            get
            {
                return BindingContext as PopupUpdateItemInSaleOrderViewModel;
            }
        }

        public Task<ProductInSaleOrder> PageClosedTask { get { return PageClosedTaskCompletionSource.Task; } }
        public TaskCompletionSource<ProductInSaleOrder> PageClosedTaskCompletionSource { get; set; }

        public EventHandler CloseButtonEventHandler { get; set; }


        public PopupUpdateItemInSaleOrderView()
        {
            InitializeComponent();
            PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInSaleOrder>();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Leaves PopupResult as it was, so the caller should check IsCancel first.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs eventArgs)
        {
            IsCancel = true;
            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        private void Ok_Clicked(object sender, EventArgs eventArgs)
        {
            IsCancel = false;
            // Takes focus off the quantity and price controls before the bound product is read.
            QuantityNumericUpDown.Unfocus();
            NumericTextBoxPrice.Unfocus();

            // This is the view model's own object, so the two-way price and discount bindings have
            // already written into it.
            PopupResult = Context.ProductInSaleOrder;

            CloseButtonEventHandler?.Invoke(this, eventArgs);
        }

        async void Handle_ValueChanged(object sender, Syncfusion.SfNumericUpDown.XForms.ValueEventArgs e)
        {
            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4.
            var selectedValue = Convert.ToInt32(e.Value);
            if (!await Context.IsQuantityValid(selectedValue))
            {
                // A rejected value is put back to the previous one rather than left shown.
                QuantityNumericUpDown.Value = e.OldValue;
            }
            else
            {
                CrossVibrate.Current.Vibration(System.TimeSpan.FromMilliseconds(100));
            }
        }

        private SfNumericUpDown QuantityNumericUpDown;
        private CustomSfNumericTextBox NumericTextBoxPrice, NumericTextBoxDiscount;
        private Frame FrameContainer;

        #region Methods

        /// <summary>
        /// Looks in the page's own Resources first, then in the application's, and the cast throws
        /// if the stored value has another type.
        /// </summary>
        private T FindStaticResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (T)value;
            }

            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The two styles go into Resources before any FindStaticResource&lt;Style&gt; call, so
        /// those lookups resolve on the page.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var popupItemHeaderStyle = new Style(typeof(Label));
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource<object>("NunitoBold") });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource<object>("LargerSize") });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindStaticResource<object>("colPrim") });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
            resources.Add("PopupItemHeaderStyle", popupItemHeaderStyle);

            var popupLabelStyle = new Style(typeof(Label));
            popupLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource<object>("NunitoRegular") });
            popupLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource<object>("LargeSize") });
            popupLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindStaticResource<object>("Gray-900") });
            popupLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            popupLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            popupLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 0, 0) });
            resources.Add("PopupLabelStyle", popupLabelStyle);

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            Animation = new ScaleAnimation
            {
                DurationIn = 700,
                EasingIn = Easing.SpringOut,
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                ScaleIn = 1.2,
                ScaleOut = 0.7
            };

            // Header: icon, product name and separator line
            var iconLabel = new Label
            {
                FontFamily = FindStaticResource<string>("FontAwesome"),
                FontSize = 26,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uF1EC",
                VerticalOptions = LayoutOptions.Center
            };
            iconLabel.SetDynamicResource(Label.TextColorProperty, "colPrim");
            Grid.SetRow(iconLabel, 0);
            Grid.SetRowSpan(iconLabel, 2);
            Grid.SetColumn(iconLabel, 0);

            var productNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = FindStaticResource<Style>("PopupItemHeaderStyle")
            };
            productNameLabel.SetBinding(Label.TextProperty, "ProductInSaleOrder.Name");
            Grid.SetRow(productNameLabel, 0);
            Grid.SetColumn(productNameLabel, 1);

            var separator = new BoxView
            {
                BackgroundColor = FindStaticResource<Color>("Gray-700"),
                HeightRequest = 1
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 1);

            var headerGrid = new Grid
            {
                RowSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.Children.Add(iconLabel);
            headerGrid.Children.Add(productNameLabel);
            headerGrid.Children.Add(separator);

            // Body: stock, quantity, price, discount and buttons
            var stockBalancesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = true,
                Style = FindStaticResource<Style>("PopupLabelStyle"),
                Text = AppResources.StockBalances
            };
            Grid.SetRow(stockBalancesLabel, 0);
            Grid.SetColumn(stockBalancesLabel, 0);

            var stockBalanceQtyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = true,
                Style = FindStaticResource<Style>("PopupLabelStyle")
            };
            stockBalanceQtyLabel.SetBinding(Label.TextProperty, "StockBalanceQty");
            Grid.SetRow(stockBalanceQtyLabel, 0);
            Grid.SetColumn(stockBalanceQtyLabel, 1);

            var quantityLabel = new Label
            {
                Style = FindStaticResource<Style>("PopupLabelStyle"),
                Text = AppResources.Quantity
            };
            Grid.SetRow(quantityLabel, 1);
            Grid.SetColumn(quantityLabel, 0);

            var incrementLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = FindStaticResource<string>("FontAwesome"),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.End,
                Text = "\uF055",
                VerticalOptions = LayoutOptions.Center
            };
            incrementLabel.SetDynamicResource(Label.TextColorProperty, "colPrim");

            var incrementButtonView = new Grid
            {
                HeightRequest = 40,
                WidthRequest = 40
            };
            incrementButtonView.Children.Add(incrementLabel);

            var decrementLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = FindStaticResource<string>("FontAwesome"),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.Start,
                Text = "\uF056",
                VerticalOptions = LayoutOptions.Center
            };
            decrementLabel.SetDynamicResource(Label.TextColorProperty, "RedColor");

            var decrementButtonView = new Grid
            {
                HeightRequest = 40,
                WidthRequest = 40
            };
            decrementButtonView.Children.Add(decrementLabel);

            QuantityNumericUpDown = new SfNumericUpDown
            {
                AllowNull = false,
                FontFamily = FindStaticResource<string>("PoppinsSemiBold"),
                FormatString = "n",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaximumDecimalDigits = 3,
                Minimum = 0,
                SpinButtonAlignment = SpinButtonAlignment.Both,
                TextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                IncrementButtonSettings = new UpDownButtonSettings
                {
                    ButtonHeight = 45,
                    ButtonWidth = 45,
                    ButtonView = incrementButtonView
                },
                DecrementButtonSettings = new UpDownButtonSettings
                {
                    ButtonHeight = 45,
                    ButtonWidth = 45,
                    ButtonView = decrementButtonView
                }
            };
            QuantityNumericUpDown.SetDynamicResource(SfNumericUpDown.UpDownButtonColorProperty, "colPrim");
            QuantityNumericUpDown.ValueChanged += Handle_ValueChanged;
            QuantityNumericUpDown.SetBinding(SfNumericUpDown.ValueProperty, "ProductInSaleOrder.Quantity");
            Grid.SetRow(QuantityNumericUpDown, 1);
            Grid.SetColumn(QuantityNumericUpDown, 1);

            var itemPriceLabel = new Label
            {
                Style = FindStaticResource<Style>("PopupLabelStyle"),
                Text = AppResources.ItemPrice
            };
            Grid.SetRow(itemPriceLabel, 2);
            Grid.SetColumn(itemPriceLabel, 0);

            NumericTextBoxPrice = new CustomSfNumericTextBox
            {
                BorderColor = Color.Transparent,
                FontFamily = FindStaticResource<string>("PoppinsSemiBold"),
                FormatString = "n",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MaximumNumberDecimalDigits = 2,
                TextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            NumericTextBoxPrice.SetBinding(VisualElement.IsEnabledProperty, "CanChangePrice");
            NumericTextBoxPrice.SetValue(SfNumericTextBox.MaximumProperty, "100000");
            NumericTextBoxPrice.SetValue(SfNumericTextBox.MinimumProperty, "0.01");
            NumericTextBoxPrice.SetDynamicResource(SfNumericTextBox.TextColorProperty, "Orange");
            NumericTextBoxPrice.SetBinding(SfNumericTextBox.ValueProperty, "ProductInSaleOrder.Price", BindingMode.TwoWay);
            Grid.SetRow(NumericTextBoxPrice, 2);
            Grid.SetColumn(NumericTextBoxPrice, 1);

            var discountLabel = new Label
            {
                Style = FindStaticResource<Style>("PopupLabelStyle"),
                Text = AppResources.Discount
            };
            Grid.SetRow(discountLabel, 3);
            Grid.SetColumn(discountLabel, 0);

            NumericTextBoxDiscount = new CustomSfNumericTextBox
            {
                BorderColor = Color.Transparent,
                FontFamily = FindStaticResource<string>("PoppinsSemiBold"),
                FormatString = "n",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MaximumNumberDecimalDigits = 0,
                TextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            NumericTextBoxDiscount.SetValue(SfNumericTextBox.MinimumProperty, "0");
            NumericTextBoxDiscount.SetValue(SfNumericTextBox.MaximumProperty, "99");
            NumericTextBoxDiscount.SetDynamicResource(SfNumericTextBox.TextColorProperty, "Orange");
            NumericTextBoxDiscount.SetBinding(SfNumericTextBox.ValueProperty, "ProductInSaleOrder.Discount", BindingMode.TwoWay);
            Grid.SetRow(NumericTextBoxDiscount, 3);
            Grid.SetColumn(NumericTextBoxDiscount, 1);

            var okTap = new TapGestureRecognizer();
            okTap.Tapped += Ok_Clicked;

            var okButton = new PancakeView
            {
                Margin = new Thickness(5, 8, 0, 8),
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(20, 0, 20, 0),
                HeightRequest = 40,
                Content = new Label
                {
                    FontFamily = FindStaticResource<string>("NunitoBold"),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = AppResources.Ok,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                }
            };
            okButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "GreenColor");
            okButton.GestureRecognizers.Add(okTap);
            Grid.SetRow(okButton, 4);
            Grid.SetColumn(okButton, 0);

            var cancelTap = new TapGestureRecognizer();
            cancelTap.Tapped += Cancel_Clicked;

            var cancelButton = new PancakeView
            {
                Margin = new Thickness(0, 8, 5, 8),
                Padding = new Thickness(0),
                BackgroundColor = Color.Red,
                CornerRadius = new CornerRadius(0, 20, 0, 20),
                HeightRequest = 40,
                Content = new Label
                {
                    FontFamily = FindStaticResource<string>("NunitoBold"),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = AppResources.Cancel,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                }
            };
            cancelButton.GestureRecognizers.Add(cancelTap);
            Grid.SetRow(cancelButton, 4);
            Grid.SetColumn(cancelButton, 1);

            var bodyGrid = new Grid
            {
                ColumnSpacing = 8,
                RowSpacing = Device.RuntimePlatform == Device.iOS ? 20 : 5,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }
                }
            };
            Grid.SetRow(bodyGrid, 1);
            bodyGrid.Children.Add(stockBalancesLabel);
            bodyGrid.Children.Add(stockBalanceQtyLabel);
            bodyGrid.Children.Add(quantityLabel);
            bodyGrid.Children.Add(QuantityNumericUpDown);
            bodyGrid.Children.Add(itemPriceLabel);
            bodyGrid.Children.Add(NumericTextBoxPrice);
            bodyGrid.Children.Add(discountLabel);
            bodyGrid.Children.Add(NumericTextBoxDiscount);
            bodyGrid.Children.Add(okButton);
            bodyGrid.Children.Add(cancelButton);

            var mainGrid = new Grid
            {
                RowSpacing = Device.RuntimePlatform == Device.iOS ? 20 : 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.Children.Add(headerGrid);
            mainGrid.Children.Add(bodyGrid);

            FrameContainer = new Frame
            {
                Margin = new Thickness(15),
                Padding = new Thickness(15),
                BackgroundColor = Color.White,
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = mainGrid
            };

            Content = FrameContainer;
        }

        #endregion Methods
    }
}
