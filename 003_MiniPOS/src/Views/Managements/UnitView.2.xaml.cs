using System;
using System.Collections.Generic;
using DataModel.Entities;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Utilities.Helpers.Enums;
using MiniPOS.ViewModels.Base;
using MiniPOS.ViewModels.Managements;
using MiniPOS.Views.Managements.Popups;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitView : ContentPage
    {
        #region Fields

        private Label LabelSortDirection;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        #endregion
        #region Properties
        #endregion
        #region Constructor

        public UnitView()
        {
            InitializeComponent();
        }

        #endregion

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering runs on every text change and is skipped when the BindingContext is not a
            // UnitViewModel.
            UnitViewModel vm = this.BindingContext as UnitViewModel;
            if (vm != null) ((UnitViewModel)vm).Filter((sender as SearchBar).Text);
        }

        #region Methods

        
        private void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            listView.ItemSize = 50;
            IEnumerator<object> enumerator = e.AddedItems.GetEnumerator();
            if (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                this.listView.IsCustomScrollingEnabled = true;
            }

            UnitViewModel vm = this.BindingContext as UnitViewModel;
            // The IsDetailPopupOpen check keeps repeated selection events from stacking a second
            // detail popup.
            if (vm != null && vm.SelectedUnit != null && !IsDetailPopupOpen)
            {
                Navigation.PushPopupAsync(new SelectionPopup(vm.SelectedUnit));
                IsDetailPopupOpen = true;
            }
        }


        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // Only a swipe with no direction is cancelled; directed swipes continue.
            if (e.Direction != ListViewSwipeDirection.None)
            return;
            e.Cancel = true;
            listView.ItemSize = 50;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Only right swipes lead to editing; swipes in other directions return early.
            if (e.Direction != ListViewSwipeDirection.Right)
                return;
            e.Handled = true;
            UnitViewModel vm = this.BindingContext as UnitViewModel;
            if (vm != null && vm.SelectedUnit != null)
            {
                // The Edit mode is set before navigation, so it is already in place when the unit
                // page is requested.
                vm.UnitCommand.Execute(UnitCommands.Edit);
                vm.NavigateToUnitCommand.Execute(e.DataItem);
            }

            listView.ItemSize = 50;
        }

        #endregion

        #region Layout

        private void InitializeComponent()
        {
            var unitNameStyle = new Style(typeof(Label));
            unitNameStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetStaticResource("PoppinsMedium") });
            unitNameStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetStaticResource("MidMediumSize") });
            unitNameStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            unitNameStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            unitNameStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
            unitNameStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("Gray-900") });

            this.Resources = new ResourceDictionary();
            this.Resources.Add("UnitNameStyle", unitNameStyle);

            this.Title = AppResources.UnitsTitle;
            this.SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            // Search header
            var searchBar = new SearchBar
            {
                Margin = new Thickness(5, 5, 10, 5),
                FontFamily = (string)GetStaticResource("NunitoItalic"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = AppResources.UnitSearchPlaceHolder,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            searchBar.SetBinding(SearchBar.TextProperty, "ScannedText", BindingMode.TwoWay);
            searchBar.TextChanged += SearchBar_OnTextChanged;
            searchBar.PlaceholderColor = OnPlatformValue(Color.DarkGray, default(Color));
            searchBar.BackgroundColor = OnPlatformValue((Color)GetStaticResource("WhiteColor"), Color.Transparent);
            searchBar.TextColor = OnPlatformValue((Color)GetStaticResource("BlackColor"), (Color)GetStaticResource("BlackColor"));
            searchBar.CancelButtonColor = OnPlatformValue((Color)GetStaticResource("BlackColor"), (Color)GetStaticResource("BlackColor"));

            var searchFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                BackgroundColor = (Color)GetStaticResource("Gray-White"),
                CornerRadius = OnPlatformValue(23f, 28f),
                HeightRequest = OnPlatformValue(46d, 56d),
                Content = searchBar
            };

            var headerGrid = new Grid
            {
                Padding = new Thickness(15, 0, 15, 25),
                BackgroundColor = (Color)GetStaticResource("colPrim"),
                HeightRequest = OnPlatformValue(46d, 56d)
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.Children.Add(searchFrame);

            // Column header with name sorting
            LabelSortDirection = new Label { IsVisible = false };
            LabelSortDirection.SetBinding(Label.TextProperty, "NameSortValue");

            var sortIconLabel = new Label
            {
                Margin = new Thickness(10, 0),
                FontFamily = (string)GetStaticResource("FontAwesome"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "\uF0DC",
                VerticalOptions = LayoutOptions.Center
            };
            sortIconLabel.SetDynamicResource(Label.TextColorProperty, "Gray-800");
            AddSortDirectionTrigger(sortIconLabel, "-1", "\uF0DC");
            AddSortDirectionTrigger(sortIconLabel, "0", "\uF15D");
            AddSortDirectionTrigger(sortIconLabel, "1", "\uF881");

            var nameHeaderLabel = new Label
            {
                FontFamily = (string)GetStaticResource("PoppinsRegular"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = AppResources.Name,
                VerticalOptions = LayoutOptions.Center
            };
            nameHeaderLabel.SetDynamicResource(Label.TextColorProperty, "Gray-900");

            var nameSortingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var nameSortingTap = new TapGestureRecognizer();
            nameSortingTap.SetBinding(TapGestureRecognizer.CommandProperty, "NameSortingCommand");
            nameSortingLayout.GestureRecognizers.Add(nameSortingTap);
            nameSortingLayout.Children.Add(LabelSortDirection);
            nameSortingLayout.Children.Add(sortIconLabel);
            nameSortingLayout.Children.Add(nameHeaderLabel);

            var swipeHintLabel = new Label
            {
                FontFamily = (string)GetStaticResource("PoppinsLight"),
                FontSize = 13,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Swipe left to edit",
                VerticalOptions = LayoutOptions.Center
            };
            swipeHintLabel.SetDynamicResource(Label.TextColorProperty, "Gray-800");
            Grid.SetRow(swipeHintLabel, 0);
            Grid.SetColumn(swipeHintLabel, 1);

            var separator = new BoxView
            {
                HeightRequest = 0.5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-300");
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);

            var columnHeaderGrid = new Grid { RowSpacing = 0 };
            Grid.SetRow(columnHeaderGrid, 0);
            columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            columnHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            columnHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
            columnHeaderGrid.Children.Add(nameSortingLayout);
            columnHeaderGrid.Children.Add(swipeHintLabel);
            columnHeaderGrid.Children.Add(separator);

            // Units list
            listView = new SfListView
            {
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.Height,
                IsStickyHeader = true,
                SelectionBackgroundColor = Color.Khaki,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single,
                LayoutManager = new GridLayout { SpanCount = 2 },
                SwipeOffset = new OnIdiom<double> { Desktop = 200, Phone = 100, Tablet = 200 },
                SwipeThreshold = new OnIdiom<double> { Desktop = 100, Phone = 50, Tablet = 100 }
            };
            Grid.SetRow(listView, 1);
            listView.SetBinding(SfListView.ItemsSourceProperty, "Units");
            listView.SetBinding(SfListView.SelectedItemProperty, "SelectedUnit", BindingMode.TwoWay);
            listView.SelectionChanged += Handle_SelectionChanged;
            listView.SwipeEnded += Handle_SwipeEnded;
            listView.SwipeStarted += Handle_SwipeStarted;
            listView.ItemTemplate = new DataTemplate(CreateItemTemplate);
            RightSwipeTemplate = new DataTemplate(CreateRightSwipeTemplate);
            listView.RightSwipeTemplate = RightSwipeTemplate;

            var contentGrid = new Grid { RowSpacing = 10 };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.Children.Add(columnHeaderGrid);
            contentGrid.Children.Add(listView);

            var contentPanel = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(0, -15, 0, 0),
                Padding = new Thickness(10, 10),
                CornerRadius = new CornerRadius(20, 20, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = contentGrid
            };
            contentPanel.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainWrapperBackgroundColor");
            Grid.SetRow(contentPanel, 1);

            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.Children.Add(headerGrid);
            mainGrid.Children.Add(contentPanel);

            // Add button
            var startStop = new Xamarin.Forms.PancakeView.GradientStop { Offset = 0f };
            ((IDynamicResourceHandler)startStop).SetDynamicResource(Xamarin.Forms.PancakeView.GradientStop.ColorProperty, "colPrim");
            var endStop = new Xamarin.Forms.PancakeView.GradientStop { Offset = 1f };
            ((IDynamicResourceHandler)endStop).SetDynamicResource(Xamarin.Forms.PancakeView.GradientStop.ColorProperty, "Accent");
            var gradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
            gradientStops.Add(startStop);
            gradientStops.Add(endStop);

            var addLabel = new Label
            {
                FontFamily = (string)GetStaticResource("FontAwesome"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uF067",
                TextColor = (Color)GetStaticResource("Gray-White"),
                VerticalOptions = LayoutOptions.Center
            };

            var addButton = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(0, 0, 16, 10),
                CornerRadius = new CornerRadius(28),
                HeightRequest = 56,
                BackgroundGradientStartPoint = new Point(0, 0),
                BackgroundGradientEndPoint = new Point(1, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 56,
                Shadow = new Xamarin.Forms.PancakeView.DropShadow { BlurRadius = 2f },
                BackgroundGradientStops = gradientStops,
                Content = addLabel
            };
            var addUnitTap = new TapGestureRecognizer();
            addUnitTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddUnitCommand");
            addButton.GestureRecognizers.Add(addUnitTap);

            var containerGrid = new Grid();
            containerGrid.Children.Add(mainGrid);
            containerGrid.Children.Add(addButton);

            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.Children.Add(containerGrid);

            this.Content = rootGrid;
        }

        /// <summary>
        /// Shows the given glyph while the hidden LabelSortDirection text equals sortValue. The
        /// hidden label carries the bound NameSortValue so that DataTriggers can compare against
        /// it.
        /// </summary>
        private void AddSortDirectionTrigger(Label label, string sortValue, string glyph)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Text", source: LabelSortDirection),
                Value = sortValue
            };
            trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = glyph });
            label.Triggers.Add(trigger);
        }

        /// <summary>
        /// The ResourceDictionary indexer throws KeyNotFoundException when the key is absent from
        /// the application resources.
        /// </summary>
        private static object GetStaticResource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Platforms other than Android and iOS get default(T): a 0 height or radius, or a default
        /// Color.
        /// </summary>
        private static T OnPlatformValue<T>(T android, T iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return default(T);
            }
        }

        #endregion
    }
}
