using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MiniPOS.Popup;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsView : ContentPage
    {
        public ReportsView()
        {
            // The popup starts with a default range of the last seven days up to now; both ends
            // read the clock separately.
            var dialogViewModal = new ReportsPopUpViewModal(InitDataFromPage());
            // Removing before adding keeps the handler attached exactly once.
            dialogViewModal.GotReportsInformation -= DialogViewModal_GotReportsInformation;
            dialogViewModal.GotReportsInformation += DialogViewModal_GotReportsInformation;

            var reportPopUp = new ReportsPopUpView(this, dialogViewModal);
            // The push is not awaited, so the constructor returns before the popup shows; the page
            // stays without content until the handler calls Init.
            PopupNavigation.Instance.PushAsync(reportPopUp);
        }

		public ReportsView(string html, bool isFiskal)
		{
			Init(html, null, isFiskal, null);
		}

		public ReportsView(string html, bool isFiskal, string ticketType, string firmaName)
		{
			// The ticket type argument is ignored, and the icon is fixed.
			Init(html, "Ninja.png", isFiskal, firmaName);
		}

		public ReportsView(string html, string iconName, bool isFiskal, string firmaName)
		{
			Init(html, iconName, isFiskal, firmaName);
		}

		private void DialogViewModal_GotReportsInformation(object sender, ReportPopUpEventArgs e)
        {
	        // InitializeComponent runs here, only once the popup reports a result, so the page's
	        // controls exist only after that.
	        Init(e.HtmlResult, "Ninja.png", e.IsFiscal, e.FirmaName);
        }

        private List<ReportPopUpResult> InitDataFromPage()
        {
	        var from = DateTime.Now.AddDays(-7);
	        var to = DateTime.Now;

	        return new List<ReportPopUpResult>
	               {
		               new ReportPopUpResult { ResultKey = MiniPOS.Resources.Texts.AppResources.StartedFrom, Value = from },
		               new ReportPopUpResult { ResultKey = MiniPOS.Resources.Texts.AppResources.FinishedOn, Value = to }
	               };
        }

		private void Init(string html, string iconName, bool isFiscal, string firmaName)
		{
			InitializeComponent();
			var webReportsViewModel = new ReportsViewModel(new LocatorService(), NavigationService)
			{
				IsFiscal = isFiscal
			};

			if (isFiscal)
			{
				// Only one firma is counted, so HasMultipleFirma always ends up false.
				var firmaExistsCount = 1;

				webReportsViewModel.ReportName = firmaName;
				webReportsViewModel.HasMultipleFirma = firmaExistsCount > 1 ? true : false;

				// An empty or null icon name keeps the view model's existing image.
				if (!string.IsNullOrEmpty(iconName))
				{
					webReportsViewModel.Image = iconName;
				}
			}

			BindingContext = webReportsViewModel;
			// Header and footer get the same view model explicitly, so bindings inside them see it
			// even if their own context was set elsewhere.
			LeftHeaderView.BindingContext = webReportsViewModel;
			FooterView.BindingContext = webReportsViewModel;
			webReportsViewModel.IsFiscal = isFiscal;
			// The raw HTML is shown as is; the PDF export later reads it back from this source.
			wbView.Source = new HtmlWebViewSource { Html = html };
		}

        /// <summary>
        /// Builds one product row: picture, name with unit, total, and a one-pixel separator across
        /// all three columns in the second row.
        /// </summary>
        private DataTemplate CreateProductItemTemplate()
        {
	        return new DataTemplate(() =>
	        {
		        var grid = new Grid
		        {
			        RowDefinitions =
			        {
				        new RowDefinition { Height = GridLength.Star },
				        new RowDefinition { Height = new GridLength(1) }
			        },
			        ColumnDefinitions =
			        {
				        new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
				        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
				        new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }
			        }
		        };

		        var productImage = new CachedImage
		        {
			        Margin = new Thickness(8),
			        CacheType = FFImageLoading.Cache.CacheType.Memory,
			        DownsampleToViewSize = true,
			        ErrorPlaceholder = "picture_icon.png",
			        HeightRequest = 40,
			        HorizontalOptions = LayoutOptions.Start,
			        LoadingPlaceholder = "picture_icon.png",
			        TransformPlaceholders = true,
			        WidthRequest = 70
		        };
		        // Images come as byte arrays and need the page or app converter; a missing key
		        // throws when a row is created.
		        productImage.SetBinding(CachedImage.SourceProperty,
		                                new Binding("Image", converter: (IValueConverter)GetStaticResource("ByteArrayToImage")));
		        productImage.Transformations.Add(new RoundedTransformation
		                                         {
			                                         BorderHexColor = "#000000",
			                                         BorderSize = 2,
			                                         Radius = 30
		                                         });
		        Grid.SetColumn(productImage, 0);
		        grid.Children.Add(productImage);

		        var nameLayout = new StackLayout { VerticalOptions = LayoutOptions.Center };
		        Grid.SetColumn(nameLayout, 1);

		        var nameLabel = new Label
		        {
			        LineBreakMode = LineBreakMode.TailTruncation,
			        Style = (Style)GetStaticResource("ProductNameTitleStyle")
		        };
		        nameLabel.SetBinding(Label.TextProperty, "Name");
		        nameLayout.Children.Add(nameLabel);

		        var unitLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

		        var unitTitleLabel = new Label
		        {
			        Style = (Style)GetStaticResource("ProductUnitStyle"),
			        Text = AppResources.Unit
		        };
		        unitLayout.Children.Add(unitTitleLabel);

		        var unitNameLabel = new Label { Style = (Style)GetStaticResource("ProductUnitStyle") };
		        unitNameLabel.SetBinding(Label.TextProperty, "Unit.Name");
		        unitLayout.Children.Add(unitNameLabel);

		        nameLayout.Children.Add(unitLayout);
		        grid.Children.Add(nameLayout);

		        var totalLabel = new Label { Style = (Style)GetStaticResource("ProductPriceStyle") };
		        Grid.SetColumn(totalLabel, 2);
		        totalLabel.SetBinding(Label.TextProperty, "TotalStr");
		        grid.Children.Add(totalLabel);

		        var separator = new BoxView { HeightRequest = 1 };
		        Grid.SetRow(separator, 1);
		        Grid.SetColumnSpan(separator, 3);
		        separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
		        grid.Children.Add(separator);

		        return grid;
	        });
        }

        /// <summary>
        /// Page resources win over application resources; an unknown key in both throws a
        /// KeyNotFoundException.
        /// </summary>
        private object GetStaticResource(string key)
        {
	        if (Resources != null && Resources.TryGetValue(key, out var value))
	        {
		        return value;
	        }

	        return Application.Current.Resources[key];
        }

        private async void Btn_clicked_to_pdf(object sender, System.EventArgs e)
        {
	        // Line breaks are stripped before export; this cast fails if the source was replaced
	        // by something other than HTML.
	        var html = ((HtmlWebViewSource)wbView.Source).Html.Replace("\n", "").Replace("\r", "");

	        await Navigation.PushModalAsync(new ReportHtmlView(html, "", "Normal"));
        }

		private void Btn_clicked_to_txt(object sender, System.EventArgs e)
		{

		}

		private void Close_clicked(object sender, System.EventArgs e)
		{
			// Unsubscribing before popping stops "gotHtml" messages from reaching the closed page.
			Xamarin.Forms.MessagingCenter.Unsubscribe<ContentPage, string>(this, "gotHtml");
			// Popping is marshalled to the main thread so navigation runs on the UI thread.
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.PopAsync();
			});
		}
	}
}
