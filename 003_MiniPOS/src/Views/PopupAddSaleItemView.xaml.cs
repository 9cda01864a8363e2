/*
 * Shows a popup for editing one product line of a sale order: the product name, the stock balance,
 * and the quantity, price and discount, all bound to the view model's ProductInSaleOrder.
 * InitializeComponent builds the whole visual tree in code, using style and font lookups that go
 * through GetResource. Both buttons record the outcome in IsCancel and PopupResult and then raise
 * CloseButtonEventHandler, so its subscriber can read the outcome once it is called. Each quantity
 * change is checked by the view model before it is accepted.
 */
using MiniPOS.Models;
using MiniPOS.ViewModels;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfNumericUpDown.XForms;
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.ViewModels.Base;
using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using SfNumericUpDown = Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown;
using UpDownButtonSettings = Syncfusion.SfNumericUpDown.XForms.UpDownButtonSettings;
using SpinButtonAlignment = Syncfusion.SfNumericUpDown.XForms.SpinButtonAlignment;
using SfNumericTextBox = Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupAddSaleItemView : PopupPage
    {
		public bool IsCancel { get; set; }
		public ProductInSaleOrder PopupResult { get; set; }
		/// <summary>
		/// Null when the binding context is not a PopupAddSaleItemViewModel, which Ok_Clicked and
		/// Handle_ValueChanged do not guard against.
		/// </summary>
		public PopupAddSaleItemViewModel Context => BindingContext as PopupAddSaleItemViewModel;

		//Task to signalize the callback
		//When user clicks on OK or Cancel the callback will finish
		public Task<ProductInSaleOrder> PageClosedTask => PageClosedTaskCompletionSource.Task;
		/// <summary>
		/// A new completion source is made for each page instance in the constructor, and
		/// PageClosedTask exposes its Task.
		/// </summary>
		public TaskCompletionSource<ProductInSaleOrder> PageClosedTaskCompletionSource { get; set; }
		/// <summary>
		/// Raised by both buttons after IsCancel is set, and by OK after PopupResult is also set.
		/// </summary>
		public EventHandler CloseButtonEventHandler { get; set; }

		public PopupAddSaleItemView()
		{
			InitializeComponent();
			PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInSaleOrder>();
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		private void Cancel_Clicked(object sender, EventArgs eventArgs)
		{
			IsCancel = true;
			CloseButtonEventHandler?.Invoke(this, eventArgs);
		}

		/// <summary>
		/// The price and quantity controls are unfocused before the view model's product is read
		/// into PopupResult.
		/// </summary>
		private void Ok_Clicked(object sender, EventArgs eventArgs)
		{
			IsCancel = false;
			QuantityNumericUpDown.Unfocus();
			NumericTextBoxPrice.Unfocus();
            // This stores the view model's own object, not a snapshot of it.
            PopupResult = Context.ProductInSaleOrder;
			CloseButtonEventHandler?.Invoke(this, eventArgs);
		}

		/// <summary>
		/// Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 2.5 is
		/// checked as 2 and 3.5 as 4.
		/// </summary>
		private async void Handle_ValueChanged(object sender, ValueEventArgs e)
		{
            int newValue = Convert.ToInt32(e.Value);
			if (!await Context.IsQuantityValid(newValue))
			{
				// A rejected value puts the control back to its previous value. The vibration only
				// runs for accepted values.
				QuantityNumericUpDown.Value = e.OldValue;
				return;
			}

			Plugin.Vibrate.CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
		}

        /// <summary>
        /// These fields are assigned only inside InitializeComponent, so they are null until the
        /// constructor has run it.
        /// </summary>
        private SfNumericUpDown QuantityNumericUpDown;
        private CustomSfNumericTextBox NumericTextBoxPrice, NumericTextBoxDiscount;
        private Frame FrameContainer;

        /// <summary>
        /// The two local styles are added to Resources before any control looks them up through
        /// GetResource, so that lookup finds them locally.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();

            var popupItemHeaderStyle = new Style(typeof(Label));
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("NunitoBold") });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetResource("LargerSize") });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("colPrim") });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = Xamarin.Forms.TextAlignment.Start });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = Xamarin.Forms.TextAlignment.Center });
            popupItemHeaderStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
            Resources.Add("PopupItemHeaderStyle", popupItemHeaderStyle);

            var popupLabelStyle = new Style(typeof(Label));
            popupLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("NunitoRegular") });
            popupLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetResource("LargeSize") });
            popupLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("Gray-900") });
            popupLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            popupLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            popupLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 0, 0) });
            Resources.Add("PopupLabelStyle", popupLabelStyle);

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
            var headerIcon = new Label
            {
                FontFamily = (string)GetResource("FontAwesome"),
                FontSize = 26,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uF1EC",
                VerticalOptions = LayoutOptions.Center
            };
            headerIcon.SetDynamicResource(Label.TextColorProperty, "colPrim");
            Grid.SetRow(headerIcon, 0);
            Grid.SetRowSpan(headerIcon, 2);
            Grid.SetColumn(headerIcon, 0);

            var productNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)GetResource("PopupItemHeaderStyle")
            };
            productNameLabel.SetBinding(Label.TextProperty, "ProductInSaleOrder.Name");
            Grid.SetRow(productNameLabel, 0);
            Grid.SetColumn(productNameLabel, 1);

            var separator = new BoxView
            {
                BackgroundColor = (Color)GetResource("Gray-700"),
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
            headerGrid.Children.Add(headerIcon);
            headerGrid.Children.Add(productNameLabel);
            headerGrid.Children.Add(separator);

            // Body: stock, quantity, price, discount and the action buttons
            var stockBalancesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = true,
                Style = (Style)GetResource("PopupLabelStyle"),
                Text = AppResources.StockBalances
            };
            Grid.SetRow(stockBalancesLabel, 0);
            Grid.SetColumn(stockBalancesLabel, 0);

            var stockBalanceQtyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = true,
                Style = (Style)GetResource("PopupLabelStyle")
            };
            stockBalanceQtyLabel.SetBinding(Label.TextProperty, "StockBalanceQty");
            Grid.SetRow(stockBalanceQtyLabel, 0);
            Grid.SetColumn(stockBalanceQtyLabel, 1);

            var quantityLabel = new Label
            {
                Style = (Style)GetResource("PopupLabelStyle"),
                Text = AppResources.Quantity
            };
            Grid.SetRow(quantityLabel, 1);
            Grid.SetColumn(quantityLabel, 0);

            QuantityNumericUpDown = new SfNumericUpDown();
            Grid.SetRow(QuantityNumericUpDown, 1);
            Grid.SetColumn(QuantityNumericUpDown, 1);
            QuantityNumericUpDown.SetValue(SfNumericUpDown.AllowNullProperty, false);
            QuantityNumericUpDown.FontFamily = (string)GetResource("PoppinsSemiBold");
            QuantityNumericUpDown.SetValue(SfNumericUpDown.FormatStringProperty, "n");
            QuantityNumericUpDown.HorizontalOptions = LayoutOptions.StartAndExpand;
            QuantityNumericUpDown.SetValue(SfNumericUpDown.MaximumDecimalDigitsProperty, 3);
            QuantityNumericUpDown.SetValue(SfNumericUpDown.MinimumProperty, 1d);
            QuantityNumericUpDown.SetValue(SfNumericUpDown.SpinButtonAlignmentProperty, SpinButtonAlignment.Both);
            QuantityNumericUpDown.SetValue(SfNumericUpDown.TextAlignmentProperty, Xamarin.Forms.TextAlignment.Center);
            QuantityNumericUpDown.SetValue(SfNumericUpDown.TextColorProperty, Color.Black);
            QuantityNumericUpDown.SetDynamicResource(SfNumericUpDown.UpDownButtonColorProperty, "colPrim");
            QuantityNumericUpDown.ValueChanged += Handle_ValueChanged;
            QuantityNumericUpDown.VerticalOptions = LayoutOptions.Center;
            QuantityNumericUpDown.SetBinding(SfNumericUpDown.ValueProperty, "ProductInSaleOrder.Quantity");
            QuantityNumericUpDown.SetValue(SfNumericUpDown.IncrementButtonSettingsProperty, CreateSpinButtonSettings("\uF055", LayoutOptions.End, "colPrim"));
            QuantityNumericUpDown.SetValue(SfNumericUpDown.DecrementButtonSettingsProperty, CreateSpinButtonSettings("\uF056", LayoutOptions.Start, "RedColor"));

            var itemPriceLabel = new Label
            {
                Style = (Style)GetResource("PopupLabelStyle"),
                Text = AppResources.ItemPrice
            };
            Grid.SetRow(itemPriceLabel, 2);
            Grid.SetColumn(itemPriceLabel, 0);

            var discountLabel = new Label
            {
                Style = (Style)GetResource("PopupLabelStyle"),
                Text = AppResources.Discount
            };
            Grid.SetRow(discountLabel, 3);
            Grid.SetColumn(discountLabel, 0);

            NumericTextBoxPrice = CreateNumericTextBox("ProductInSaleOrder.Price");
            Grid.SetRow(NumericTextBoxPrice, 2);
            Grid.SetColumn(NumericTextBoxPrice, 1);

            NumericTextBoxDiscount = CreateNumericTextBox("ProductInSaleOrder.Discount");
            Grid.SetRow(NumericTextBoxDiscount, 3);
            Grid.SetColumn(NumericTextBoxDiscount, 1);

            var okTap = new TapGestureRecognizer();
            okTap.Tapped += Ok_Clicked;
            var okButton = new PancakeView
            {
                Margin = new Thickness(5, 8, 0, 8),
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(0, 20, 0, 20),
                HeightRequest = 40,
                Content = CreateButtonLabel(AppResources.Ok)
            };
            okButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "colPrim");
            okButton.GestureRecognizers.Add(okTap);
            Grid.SetRow(okButton, 4);
            Grid.SetColumn(okButton, 1);

            var cancelTap = new TapGestureRecognizer();
            cancelTap.Tapped += Cancel_Clicked;
            var cancelButton = new PancakeView
            {
                Margin = new Thickness(0, 8, 5, 8),
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(20, 0, 20, 0),
                BackgroundColor = Color.Red,
                HeightRequest = 40,
                Content = CreateButtonLabel(AppResources.Cancel)
            };
            cancelButton.GestureRecognizers.Add(cancelTap);
            Grid.SetRow(cancelButton, 4);
            Grid.SetColumn(cancelButton, 0);

            var bodyGrid = new Grid
            {
                ColumnSpacing = 8,
                RowSpacing = Device.RuntimePlatform == Device.iOS ? 20 : Device.RuntimePlatform == Device.Android ? 5 : 0,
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
            bodyGrid.Children.Add(discountLabel);
            bodyGrid.Children.Add(NumericTextBoxPrice);
            bodyGrid.Children.Add(NumericTextBoxDiscount);
            bodyGrid.Children.Add(okButton);
            bodyGrid.Children.Add(cancelButton);

            var rootGrid = new Grid
            {
                RowSpacing = Device.RuntimePlatform == Device.iOS ? 20 : 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            rootGrid.Children.Add(headerGrid);
            rootGrid.Children.Add(bodyGrid);

            FrameContainer = new Frame
            {
                Margin = new Thickness(15),
                Padding = new Thickness(15),
                BackgroundColor = Color.White,
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = rootGrid
            };

            Content = FrameContainer;
        }

        private CustomSfNumericTextBox CreateNumericTextBox(string valuePath)
        {
            var numericTextBox = new CustomSfNumericTextBox();
            numericTextBox.SetValue(SfNumericTextBox.BorderColorProperty, Color.Transparent);
            numericTextBox.FontFamily = (string)GetResource("PoppinsSemiBold");
            numericTextBox.SetValue(SfNumericTextBox.FormatStringProperty, "n");
            numericTextBox.HorizontalOptions = LayoutOptions.FillAndExpand;
            numericTextBox.SetValue(SfNumericTextBox.MaximumNumberDecimalDigitsProperty, 2);
            numericTextBox.SetValue(SfNumericTextBox.TextAlignmentProperty, Xamarin.Forms.TextAlignment.Center);
            numericTextBox.SetDynamicResource(SfNumericTextBox.TextColorProperty, "Orange");
            numericTextBox.VerticalOptions = LayoutOptions.Center;
            // The two-way binding writes edits back to the property at valuePath on
            // ProductInSaleOrder.
            numericTextBox.SetBinding(SfNumericTextBox.ValueProperty, valuePath, BindingMode.TwoWay);
            return numericTextBox;
        }

        /// <summary>
        /// The 40×40 glyph grid sits inside a 45×45 spin button.
        /// </summary>
        private UpDownButtonSettings CreateSpinButtonSettings(string glyph, LayoutOptions horizontalOptions, string colorKey)
        {
            var glyphLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = (string)GetResource("FontAwesome"),
                FontSize = 25,
                HorizontalOptions = horizontalOptions,
                Text = glyph,
                VerticalOptions = LayoutOptions.Center
            };
            glyphLabel.SetDynamicResource(Label.TextColorProperty, colorKey);

            var buttonView = new Grid
            {
                HeightRequest = 40,
                WidthRequest = 40
            };
            buttonView.Children.Add(glyphLabel);

            var settings = new UpDownButtonSettings();
            settings.SetValue(UpDownButtonSettings.ButtonHeightProperty, 45d);
            settings.SetValue(UpDownButtonSettings.ButtonWidthProperty, 45d);
            settings.SetValue(UpDownButtonSettings.ButtonViewProperty, buttonView);
            return settings;
        }

        private Label CreateButtonLabel(string text)
        {
            return new Label
            {
                FontFamily = (string)GetResource("NunitoBold"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Keys missing from the page's own Resources fall back to the application dictionary,
        /// whose indexer throws KeyNotFoundException when a key is found in neither.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
	}
}
