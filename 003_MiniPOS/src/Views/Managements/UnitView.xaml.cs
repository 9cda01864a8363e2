/*
 * Shows units in a two-column, swipeable Syncfusion list that is built entirely in code and bound
 * to UnitViewModel. On appearing, the page hands its list to the view model and starts loading
 * units without waiting for them; each search-bar change runs the view model's search. Selecting a
 * unit pops back when the page below is one of five known callers. On disappearing, the page
 * publishes the selected unit, or the default unit when none is selected, through MessagingCenter
 * under a key chosen per caller. Swipes record the swiped row index on the view model, and a
 * swiped row shows edit and delete buttons bound to view-model commands.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitView : ContentPage
    {
        /// <summary>
        /// The cast throws if BindingContext holds another type; it is expected to come from the
        /// AutoWireViewModel property set during InitializeComponent.
        /// </summary>
        public UnitViewModel Context => (UnitViewModel) BindingContext;
        public UnitView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model gets the list before loading starts, so its code can reach the list
            // control.
            Context.ListView = this.listView;
            // Closes any row left swiped open from an earlier visit, without animating.
            listView?.ResetSwipe(false);

            // The load is not awaited, so the page shows before the units arrive.
            Task.Run(async () => await Context.LoadUnits());
        }
        protected override void OnDisappearing()
        {
            // SelectedItem is two-way bound to SelectedUnit, so null here means no unit was
            // chosen.
            if (this.listView.SelectedItem != null)
            {
                SendBackMessage(true);
            }
            else
            {
                SendBackMessage(false);
            }
            base.OnDisappearing();
        }

        private void SendBackMessage(bool hasData)
        {
            // Treats the entry just below the top of the navigation stack as the caller; ElementAt
            // throws if fewer than two pages are on the stack.
            var list = Navigation.NavigationStack.ToList();
            var page = list.ElementAt(list.Count - 2);

            // ToString gives the page's type name, and the checks are substring tests run in
            // order; for example, "MiniPOS.Views.MainView" hits the first branch. A caller that
            // matches none of the branches gets no message.
            if (page.ToString().Contains("MainView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitMainView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitMainView);
                }
            }
            else if (page.ToString().Contains("StockInView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitStockInView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitStockInView);
                }


            }
            else if (page.ToString().Contains("InventoryView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitInventoryView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitInventoryView);
                }


            }
            else if (page.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitProductsView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitProductsView);
                }


            }
            else if (page.ToString().Contains("AddProductView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Unit, AppSettings.Settings.SelectedUnitAddProductView);
                }
                else
                {
                    MessagingCenter.Send(AppSettings.Settings.DefaultUnit, AppSettings.Settings.SelectedUnitAddProductView);
                }

            }

        }

        /// <summary>
        /// The bar's Text is two-way bound to ScannedText, so text set from the view model also
        /// triggers a search, and so does each keystroke.
        /// </summary>
        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await Context.SearchUnit(e.NewTextValue);
        }
        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // The index is -1 while a swipe is in progress, so no row counts as swiped until the
            // swipe ends.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Stores the index of the row just swiped for the view model's use.
            Context.ItemIndex = e.ItemIndex;
        }

        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var page = list.ElementAt(list.Count - 2);
            // Uses the same caller names as SendBackMessage; for any other caller, selecting a
            // unit keeps this page open.
            if (page.ToString().Contains("MainView") || page.ToString().Contains("StockInView") || page.ToString().Contains("InventoryView") || page.ToString().Contains("AddProductView") || page.ToString().Contains("ProductsView"))
            {
                await Context.GoBack();
            }
        }

        #region Fields

        /// <summary>
        /// This label is hidden and bound to NameSortValue; its text drives the triggers that swap
        /// the sort icon.
        /// </summary>
        private Label LabelSortDirection;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        #endregion

        #region Layout

        /// <summary>
        /// The page resources, including UnitNameStyle, are created before the list, because the
        /// row template resolves that style through FindResource.
        /// </summary>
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
            listView.ItemTemplate = CreateUnitItemTemplate();
            RightSwipeTemplate = CreateUnitRightSwipeTemplate();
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
        /// When the hidden label's text equals sortValue ("-1", "0" or "1"), this trigger swaps the
        /// icon label's text to that glyph.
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
        /// The indexer throws KeyNotFoundException for a missing key, unlike FindResource.
        /// </summary>
        private static object GetStaticResource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Platforms other than Android and iOS get default(T): 0 for doubles and floats, null for
        /// strings, and the default Color.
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

        private DataTemplate CreateUnitItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // One card per unit, showing its name in at most two wrapped lines.
                var card = new PancakeView
                {
                    Margin = new Thickness(5, 2, 5, 3),
                    Padding = new Thickness(5, 15),
                    BackgroundColor = (Color)FindResource("Gray-White"),
                    CornerRadius = 6
                };
                Grid.SetRow(card, 1);

                var border = new Border { Thickness = 2 };
                ((IDynamicResourceHandler)border).SetDynamicResource(Border.ColorProperty, "Gray-300");
                card.Border = border;

                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = (Style)FindResource("UnitNameStyle")
                };
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                card.Content = nameLabel;
                return card;
            });
        }

        private object FindResource(string key)
        {
            // Looks in page resources first, then application resources, and returns null if the
            // key is in neither.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private DataTemplate CreateUnitRightSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid();
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Inside the swipe template, the binding context is the unit itself, so the
                // command path starts from the list's BindingContext to reach the view model.
                var editGrid = CreateActionGrid(Color.LimeGreen, "BindingContext.UpdateUnitCommand", "edit_white.png");
                Grid.SetColumn(editGrid, 0);
                itemGrid.Children.Add(editGrid);

                var deleteGrid = CreateActionGrid(Color.Red, "BindingContext.DeleteUnitCommand", "Delete.png");
                Grid.SetColumn(deleteGrid, 1);
                itemGrid.Children.Add(deleteGrid);

                return itemGrid;
            });
        }

        private Grid CreateActionGrid(Color backgroundColor, string commandPath, string iconFile)
        {
            var actionGrid = new Grid
            {
                BackgroundColor = backgroundColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var tap = new TapGestureRecognizer();
            // Binds to the listView field; this works because templates are only instantiated
            // after InitializeComponent has assigned it.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: listView));
            // "." passes the swiped row's own item as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            actionGrid.GestureRecognizers.Add(tap);

            // The inner grid centers the 28×28 icon, while the outer grid fills the cell so the
            // whole colored area takes taps.
            var iconGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var icon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28,
                Source = iconFile
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);

            iconGrid.Children.Add(icon);
            actionGrid.Children.Add(iconGrid);
            return actionGrid;
        }
    }
}
