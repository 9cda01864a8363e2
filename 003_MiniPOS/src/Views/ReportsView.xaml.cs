/*
 * Shows a reports page with a top-10 product list that the user can rank by revenue or by quantity
 * through a segmented control. Loading is handed to the ReportsViewModel held in BindingContext.
 * The constructor fills the segment, selects BySale and installs a row template built in code.
 * OnAppearing initializes the view model each time the page shows, and a segment change reloads
 * the list for the chosen ranking. Closing drops the "gotHtml" message subscription and pops the
 * page.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using MiniPOS.ViewModels;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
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
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {

            }

            // segment and top10List are fields generated for the XAML, so these assignments rely
            // on InitializeComponent having run first.
            this.segment.Children = new List<string>()
            {
                AppResources.BySale,
                AppResources.ByQuantity
            };
            // Starting on BySale makes revenue the first ranking shown; this text is what
            // Handle_SelectedItemChanged compares against.
            this.segment.ItemSelected = AppResources.BySale;
            top10List.ItemTemplate = CreateProductItemTemplate();
        }
        private async void Handle_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // The comparison uses the localized display text, so any selection other than BySale,
            // including ByQuantity, takes the quantity branch.
            if (e.SelectedItem.ToString() == AppResources.BySale)
            {
                await Context.LoadTop10ProductByRevenueAsync();
            }
            else
            {
                await Context.LoadTop10ProductByQuantityAsync();
            }
        }

        /// <summary>
        /// A direct cast, so a BindingContext of another type throws InvalidCastException, while a
        /// null BindingContext gives null.
        /// </summary>
        public ReportsViewModel Context => (ReportsViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first, and passes null as the argument.
            await Context.InitializeAsync(null);
        }

        /// <summary>
        /// Each row gets a fresh grid with a content row and a 1-unit separator row, split into
        /// columns in a 0.2:0.5:0.3 ratio; on a 300-unit-wide row that gives about 60, 150 and 90.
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
		        // The "Image" value goes through the ByteArrayToImage converter, which is found
		        // through GetStaticResource.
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

		        // The name and the "unit" line are stacked in the middle column.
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

		        // The separator sits in row 1 and spans all three columns. Its color is set with
		        // SetDynamicResource, so it follows later changes to "Gray-400".
		        var separator = new BoxView { HeightRequest = 1 };
		        Grid.SetRow(separator, 1);
		        Grid.SetColumnSpan(separator, 3);
		        separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
		        grid.Children.Add(separator);

		        return grid;
	        });
        }

        /// <summary>
        /// Looks in the page's own resources first, then in the application's. The application
        /// indexer throws KeyNotFoundException when neither dictionary has the key.
        /// </summary>
        private object GetStaticResource(string key)
        {
	        if (Resources != null && Resources.TryGetValue(key, out var value))
	        {
		        return value;
	        }

	        return Application.Current.Resources[key];
        }

		private void Btn_clicked_to_txt(object sender, System.EventArgs e)
		{

		}

		private void Close_clicked(object sender, System.EventArgs e)
		{
			// The sender type ContentPage and the string argument must match those used when
			// subscribing for this call to remove the subscription.
			Xamarin.Forms.MessagingCenter.Unsubscribe<ContentPage, string>(this, "gotHtml");
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.PopAsync();
			});
		}
    }
}
