#pragma warning disable CS0105
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MiniPOS.ViewModels;
using MiniPOS.Models;
using Xamarin.Essentials;
using MiniPOS.Utils.UI;
using MiniPOS.Utils;
using MiniPOS.Utils.Tools;
using MiniPOS.Services.Printing;
using MiniPOS.Helpers.Printing;
using DldPos.EscPos.DataModel;
using MiniPOS.Services.Local;
using MiniPOS.UserControls.Base;
using MiniPOS.Services.Hardware;
using MiniPOS.UserControls;
using Syncfusion.SfComboBox.XForms;
using Syncfusion.XForms.ComboBox;
using DataModel = Models.DataModel;
using Fiskalizacija;
using AutoMapper;
using Bluetooth.Xamarin.Abstractions;
using System.Timers;
using MiniPOS.Utils.Managers;

#pragma warning restore CS0105

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderView : ContentPage
    {
        #region Private properties

        SaleOrderViewModel _viewModel;

        #endregion

        #region Konstruktor

        public SaleOrderView(int posPrometId = -1, bool getElCashDraverData = false, bool isDefectOrder = false, MiniPOS.Models.SaleOrder defectOrder = null, DataModel.Cashier cashierDefectOrder = null, bool isPayment = false)
        {
            try
            {
                // When posPrometId is -1 or getElCashDraverData is set, isDefectOrder and
                // isPayment are dropped and the view model gets only the id.
                BindingContext = _viewModel = posPrometId == -1 || getElCashDraverData ? new SaleOrderViewModel(businessPointId: posPrometId) : new SaleOrderViewModel(businessPointId: posPrometId, isDefectOrder: isDefectOrder, isPayment);

                InitializeComponent();

                // Must follow InitializeComponent, because the ListView field is only assigned
                // once the XAML has loaded.
                _viewModel.ListView = ListView;
            }
            catch (Exception ex)
            {
                // If the view model constructor threw, _viewModel is still null and the exception
                // is not reported.
                _viewModel?.AddExceptionErrorMessages(ex);
            }
        }

        #endregion

        #region Templates

        View CreateOrderItemView()
        {
            var grid = new Grid { RowSpacing = 0 };

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // Fixed 0.5-unit row that holds only the divider, so the item row above takes all
            // remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });

            // Star weights add up to 1.0, so each column gets its share of the width, e.g. the
            // name gets 37% and the quantity 8%.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.37, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = FindStyle("ListedItemLabelStyle")
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            grid.Children.Add(nameLabel);

            var unitLabel = new Label { Style = FindStyle("ListedItemLabelStyle") };
            unitLabel.SetBinding(Label.TextProperty, "UnitName");
            Grid.SetRow(unitLabel, 0);
            Grid.SetColumn(unitLabel, 1);
            grid.Children.Add(unitLabel);

            var priceLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
            priceLabel.SetBinding(Label.TextProperty, "PriceStr");
            Grid.SetRow(priceLabel, 0);
            Grid.SetColumn(priceLabel, 2);
            grid.Children.Add(priceLabel);

            var quantityLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            Grid.SetRow(quantityLabel, 0);
            Grid.SetColumn(quantityLabel, 3);
            grid.Children.Add(quantityLabel);

            var totalLabel = new Label { Style = FindStyle("ListedPriceLabelStyle") };
            totalLabel.SetBinding(Label.TextProperty, "TotalPriceStr");
            Grid.SetRow(totalLabel, 0);
            Grid.SetColumn(totalLabel, 4);
            grid.Children.Add(totalLabel);

            // The height request matches the 0.5-unit row, so the divider fills it exactly.
            var separator = new BoxView { HeightRequest = 0.5 };
            // A dynamic resource, so the divider color follows any later replacement of
            // "Gray-400".
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");
            Grid.SetRow(separator, 1);
            // Spans all five columns so the divider runs the full width of the row.
            Grid.SetColumnSpan(separator, 5);
            grid.Children.Add(separator);

            return grid;
        }

        /// <summary>
        /// Looks in the page resources first, then the application resources; returns null when
        /// neither holds the key or the value is not a Style.
        /// </summary>
        Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            var appResources = Application.Current?.Resources;
            return appResources != null && appResources.TryGetValue(key, out value) ? value as Style : null;
        }

        #endregion
    }
}
