using System;
using System.Collections.ObjectModel;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace MiniPOS.Views.Managements
{
    public partial class SuppliersView : ContentPage
    {
        private SuppliersViewModel ViewModel => BindingContext as SuppliersViewModel;

        public SuppliersView()
        {
            InitializeComponent();

            RightSwipeTemplate = new DataTemplate(() =>
            {
                var grd = new Grid
                {
                    ColumnSpacing = 10,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(0.5) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var lblName = new Label
                {
                    Style = (Style)Application.Current.Resources["SupplierNameStyle"],
                };
                lblName.SetBinding(Label.TextProperty, "Name");

                var lblPhoneNumber = new Label
                {
                    Style = (Style)Application.Current.Resources["PhoneNumberStyle"],
                };
                lblPhoneNumber.SetBinding(Label.TextProperty, "PhoneNumber");

                var line = new StackLayout
                {
                    HeightRequest = 0.5
                };
                line.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");

                grd.Children.Add(lblName, 1, 0);
                grd.Children.Add(lblPhoneNumber, 1, 1);

                // The 0.5-high separator sits in the last row and spans both columns, under the
                // 60-wide first column and the text column.
                grd.Children.Add(line, 0, 2);
                Grid.SetColumnSpan(line, 2);

                return grd;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Discarded task: loading runs without blocking appearance, and its exceptions are not
            // observed here.
            _ = ViewModel.InitAsync();
            // A new handler is attached on every appearance and never removed, so after N
            // appearances the label is set N times per change.
            ViewModel.OnSortDirectionChange += (s, e) =>
            {
                LabelSortDirection.Text = e;
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // Back first clears an active search; only with no search expression does it leave the
            // page.
            if (!string.IsNullOrEmpty(supplierListView.DataSource.SearchExpression))
            {
                supplierListView.DataSource.SearchExpression = string.Empty;
            }
            else
            {
                Navigation.PopAsync();
            }

            // Always returning true keeps the platform from also navigating back, so the page
            // alone decides between clearing the search and popping; the un-awaited PopAsync still
            // runs.
            return true;
        }

        void supplierListView_SelectionChanged(System.Object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            // Deselection also raises this event with no added items; nothing to edit then.
            if (e.AddedItems.Count is 0)            
                return;
            
            if (e.AddedItems[0] is ListItem item && item.Item is Supplier supplier)
            {
                ViewModel.EditSelectedSupplierCommand.Execute(supplier);
                // Resets the selection to a fresh ListItem wrapping the supplier just edited,
                // keeping it shown as selected.
                supplierListView.SelectedItems = new ObservableCollection<object> { new ListItem(supplier) };
            }
        }

        void supplierListView_SelectionChanging(System.Object sender, Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs e)
        {
            if (e.AddedItems.Count is 0)
                return;

            var view = sender as SfListView;
            // Scrolls the item being selected to the top before the selection takes effect.
            view.ScrollTo(e.AddedItems[0], ScrollToPosition.Start);
        }
    }
}
