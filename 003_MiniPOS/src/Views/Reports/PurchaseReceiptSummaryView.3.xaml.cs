using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AutoMapper;
using DataModel.Entities;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Reports;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptSummaryView : ContentPage
    {
        public PurchaseReceiptSummaryView ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// A new template is built on each read, and it calls CreatePurchaseReceiptCell once per
        /// cell it creates. Each row therefore gets its own grid and labels rather than sharing one
        /// set of views.
        /// </summary>
        private DataTemplate PurchaseReceiptTemplate => new DataTemplate(CreatePurchaseReceiptCell);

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
            // The star weights split the width 60/40. On a 400-wide row inside the 16+16 padding,
            // that leaves 368, so the columns get about 221 and 147.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

            var orderNumberLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoBold"),
                FontSize = GetResource<double>("MediumSize"),
                TextColor = GetResource<Color>("BlackTextColor")
            };
            orderNumberLabel.SetBinding(Label.TextProperty, "PurchaseOrderNumber");
            grid.Children.Add(orderNumberLabel, 0, 0);

            var supplierLabel = new Label
            {
                FontFamily = GetResource<string>("NunitoRegular"),
                FontSize = GetResource<double>("MediumSize")
            };
            // This is a dotted path, so the label stays empty while Supplier is null instead of
            // failing.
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
            // The total and the paid note sit in the right column against the first two rows. The
            // third row's right cell stays empty.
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
        /// Looks up the page's own resources first, then the application's. A page key overrides an
        /// app key of the same name. A key missing from both makes the indexer throw, and a value
        /// of the wrong type makes the cast throw.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }

}
