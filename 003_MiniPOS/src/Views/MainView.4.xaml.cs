using MiniPOS.Animations;
using MiniPOS.Models.Static;
using MiniPOS.Services;
using MiniPOS.Services.Interface;
using MiniPOS.UserControls.Popups;
using MiniPOS.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainView : ContentPage
	{
		public MainView()
		{
            InitializeComponent();

            // Discount visibility is read once at construction; changing the setting later has no
            // effect until ResetViewModel is called again.
            ResetViewModel(SettingsViewModel.Instance.ShowDiscounts);
        }

        public void ResetViewModel(bool showDiscount)
        {
            // A fresh view model replaces any bound state, so list contents and commands rebind to
            // the new instance.
            this.BindingContext = new MainVewModel(Navigation);

            if (!showDiscount)
            {
                buttonClear.IsVisible = false;
                // Removing index 2 on every call shifts the remaining columns, so this must run at
                // most once per page; a second call with discounts off would remove a different
                // column or throw if fewer than three remain.
                grid.ColumnDefinitions.RemoveAt(2);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The clear button is usable only while no temporary client is attached to the
            // transaction; the check repeats on every appearance so it tracks changes made on
            // other pages.
            if (SalesTransactionStatic.TempClient == null)
                buttonClear.IsEnabled = true;
            else
                buttonClear.IsEnabled = false;
        }

        private async void On_Stavka_Removed(object sender, MiniPOS.Behaviors.SwipeItemBehavior.SwipedEventArgs e)
        {
            // The swipe behavior passes the whole list source as its argument, so the cast fails
            // if the bound collection is of another type.
            ObservableCollection<SalesItemForListView> aa = (ObservableCollection<SalesItemForListView>)e.arg;

            foreach (var item in aa)
            {
                // Only checked items still present in the sale are removed; items already gone are
                // skipped rather than failing in First.
                if (item.IsChecked && SalesTransactionStatic.SalesItems.Contains(item))
                {
                    SalesItemForListView pomo = SalesTransactionStatic.SalesItems.First<SalesItemForListView>(x => x == item);
                    // Removing from SalesItems while iterating the event's collection is valid
                    // only if the two are different instances, otherwise enumeration throws.
                    SalesTransactionStatic.SalesItems.Remove(pomo);

                    (this.BindingContext as MainVewModel).ReplaceStorageForMasovniUnos(pomo, true);                    
                }
            }
        }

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

                var itemGrid = new Grid
                {
                    BackgroundColor = Color.White,
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // Star widths 0.55, 0.20 and 0.25 sum to 1, splitting each row into 55%, 20% and
                // 25% for info, quantity and line total.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.55, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.20, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) });
                itemGrid.Children.Add(infoStack);
                itemGrid.Children.Add(quantityLabel);
                itemGrid.Children.Add(totalLabel);

                // The one-unit top margin leaves a thin gap that separates consecutive rows.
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
