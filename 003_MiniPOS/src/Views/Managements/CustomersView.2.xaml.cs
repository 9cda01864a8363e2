using MiniPOS.ViewModels.Managements;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomersView : ContentPage
    {

        #region Fields


        #endregion

        #region Constructors

        public CustomersView()
        {
            InitializeComponent();
        }

        #endregion
        /// <summary>
        /// Builds the item template for each customer row in code: a content area on top, then a
        /// 1-unit separator row. Resources are read when each row is built, so "CustomerNameStyle"
        /// and "PhoneNumberStyle" must already be in the application resources by then.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            #region Templates for display in the grid mode

            return new DataTemplate(() =>
            {
                Grid grid = new Grid { RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // The fixed height of 1 keeps the separator row thin; the star row above takes all
                // remaining height.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                Grid contentGrid = new Grid();
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
                // Column 0 is Auto and nothing is placed in it, so it collapses to zero width and
                // the labels in column 1 fill the row.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var CustomerNameLabel = new Label
                {
                    Style = (Style)App.Current.Resources["CustomerNameStyle"],
                };
                CustomerNameLabel.SetBinding(Label.TextProperty, "Name");
                CustomerNameLabel.SetValue(Grid.RowProperty, 0);
                CustomerNameLabel.SetValue(Grid.ColumnProperty, 1);
                contentGrid.Children.Add(CustomerNameLabel);

                var PhoneNumberLabel = new Label { Style = (Style)App.Current.Resources["PhoneNumberStyle"] };
                PhoneNumberLabel.SetBinding(Label.TextProperty, "PhoneNumber");
                PhoneNumberLabel.SetValue(Grid.RowProperty, 1);
                PhoneNumberLabel.SetValue(Grid.ColumnProperty, 1);
                contentGrid.Children.Add(PhoneNumberLabel);

                grid.Children.Add(contentGrid);

                StackLayout separatorStackLayout = new StackLayout();
                separatorStackLayout.SetValue(Grid.RowProperty, 1);
                separatorStackLayout.SetValue(Grid.ColumnSpanProperty, 2);
                separatorStackLayout.SetValue(Grid.MarginProperty, new Thickness(0, 5, 0, 5));
                // A dynamic resource, so the line follows later changes to "Gray-400" without
                // rebuilding the row.
                separatorStackLayout.SetDynamicResource(StackLayout.BackgroundColorProperty, "Gray-400");
                separatorStackLayout.HeightRequest = 1;
                grid.Children.Add(separatorStackLayout);

                return grid;
            });

            #endregion
        }
    }
}
