/*
 * Builds a category picker page in code: a search header, a sortable two-column swipeable list and
 * a floating add button, all bound by property name to an auto-wired view model. On appearing, the
 * page hands its list control to the view model, and swipe events record which row is open.
 * Choosing a row returns to the calling page when that caller is one of five known views. On
 * leaving, the page sends the selected category, or a default one, through MessagingCenter under a
 * key chosen from the caller's type name.
 */
#nullable disable
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryView : ContentPage
    {
        /// <summary>
        /// A direct cast, so a binding context of any other type throws here.
        /// </summary>
        public CategoryViewModel Context => (CategoryViewModel)BindingContext;

        public CategoryView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reassigned on every appearance so the view model always holds the live list;
            // ResetSwipe closes any row left swiped open.
            Context.ListView = listView;
            listView?.ResetSwipe(false);
        }

        protected override void OnDisappearing()
        {
            // Runs on every disappearance, before the base call, whatever caused the page to
            // leave.
            SendBackSelectedCategory();
            base.OnDisappearing();
        }

        private void SendBackSelectedCategory()
        {
            if (listView.SelectedItem != null)
            {
                SendBackMessage(true);
                return;
            }

            SendBackMessage(false);
        }

        private void SendBackMessage(bool hasData)
        {
            // Index Count - 2 is the page beneath the top of the stack; with fewer than two pages
            // ElementAt throws.
            var list = Navigation.NavigationStack.ToList();
            var nextPage = list.ElementAt(list.Count - 2);

            // Matches on a substring of the page's ToString, normally its type name.
            // "AddProductView" does not contain "ProductsView", so each caller reaches one branch.
            // A caller matching none of the five names gets no message.
            if (nextPage.ToString().Contains("MainView"))
            {
                if (hasData)
                {
                    // The as-cast yields null if the selected item is not a Category.
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryMainView);
                }
                else
                {
                    // With nothing selected, the receiver gets Settings.DefaultCategory instead of
                    // null.
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryMainView);
                }
            }
            else if (nextPage.ToString().Contains("StockInView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryStockInView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryStockInView);
                }
            }
            else if (nextPage.ToString().Contains("InventoryView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryInventoryView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryInventoryView);
                }
            }
            else if (nextPage.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryProductsView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryProductsView);
                }
            }
            else if (nextPage.ToString().Contains("AddProductView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(listView.SelectedItem as Category, Settings.SelectedCategoryAddProductView);
                }
                else
                {
                    MessagingCenter.Send(Settings.DefaultCategory, Settings.SelectedCategoryAddProductView);
                }
            }
        }

        /// <summary>
        /// Fires on every text change, including text written through the two-way ScannedText
        /// binding. Being async void, exceptions from SearchCategory are not returned to the
        /// caller.
        /// </summary>
        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await Context.SearchCategory(e.NewTextValue);
        }

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // -1 means no row is settled while a swipe is in progress.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Stores the index of the row left swiped open.
            Context.ItemIndex = e.ItemIndex;
        }

        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var nextPage = list.ElementAt(list.Count - 2);

            // Same caller test as SendBackMessage. Leaving through GoBack triggers OnDisappearing,
            // which sends the new selection.
            if (nextPage.ToString().Contains("MainView") || nextPage.ToString().Contains("StockInView") || nextPage.ToString().Contains("InventoryView") || nextPage.ToString().Contains("AddProductView") || nextPage.ToString().Contains("ProductsView"))
            {
                await Context.GoBack();
            }
        }

        private Label LabelSortDirection;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// The page-level Resources dictionary must exist before the item template looks up
        /// "CategoryNameStyle".
        /// </summary>
        private void InitializeComponent()
        {
            var categoryNameStyle = new Style(typeof(Label));
            categoryNameStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = AppResource("PoppinsMedium") });
            categoryNameStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = AppResource("MidMediumSize") });
            categoryNameStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            categoryNameStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            categoryNameStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource("Gray-900") });
            Resources = new ResourceDictionary();
            Resources.Add("CategoryNameStyle", categoryNameStyle);

            Title = AppResources.CategoriesTitle;
            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            // Search header
            var searchBar = new SearchBar
            {
                Margin = new Thickness(5, 5, 10, 5),
                FontFamily = (string)AppResource("NunitoItalic"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = AppResources.CategorySearchPlaceHolder,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                PlaceholderColor = PlatformValue(Color.DarkGray, default(Color)),
                BackgroundColor = PlatformValue((Color)AppResource("WhiteColor"), Color.Transparent),
                TextColor = PlatformValue((Color)AppResource("BlackColor"), (Color)AppResource("BlackColor")),
                CancelButtonColor = PlatformValue((Color)AppResource("BlackColor"), (Color)AppResource("BlackColor"))
            };
            searchBar.SetBinding(SearchBar.TextProperty, "ScannedText", BindingMode.TwoWay);
            searchBar.TextChanged += SearchBar_OnTextChanged;

            var searchFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                BackgroundColor = (Color)AppResource("Gray-White"),
                CornerRadius = PlatformValue(23f, 28f, -1f),
                HeightRequest = PlatformValue(46d, 56d, -1d),
                Content = searchBar
            };

            var headerGrid = new Grid
            {
                Padding = new Thickness(15, 0, 15, 25),
                BackgroundColor = (Color)AppResource("colPrim"),
                HeightRequest = PlatformValue(46d, 56d, -1d)
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.Children.Add(searchFrame);

            // Sorting header
            var sortTap = new TapGestureRecognizer();
            sortTap.SetBinding(TapGestureRecognizer.CommandProperty, "NameSortingCommand");

            LabelSortDirection = new Label { IsVisible = false };
            LabelSortDirection.SetBinding(Label.TextProperty, "NameSortValue");

            var sortIcon = new Label
            {
                Margin = new Thickness(10, 0),
                FontFamily = (string)AppResource("FontAwesome"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "\uF0DC",
                VerticalOptions = LayoutOptions.Center
            };
            sortIcon.SetDynamicResource(Label.TextColorProperty, "Gray-800");
            sortIcon.Triggers.Add(SortDirectionTrigger("-1", "\uF0DC"));
            sortIcon.Triggers.Add(SortDirectionTrigger("0", "\uF15D"));
            sortIcon.Triggers.Add(SortDirectionTrigger("1", "\uF881"));

            var nameLabel = new Label
            {
                FontFamily = (string)AppResource("PoppinsRegular"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = AppResources.Name,
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetDynamicResource(Label.TextColorProperty, "Gray-900");

            var sortLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            sortLayout.GestureRecognizers.Add(sortTap);
            sortLayout.Children.Add(LabelSortDirection);
            sortLayout.Children.Add(sortIcon);
            sortLayout.Children.Add(nameLabel);

            var swipeHintLabel = new Label
            {
                FontFamily = (string)AppResource("PoppinsLight"),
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

            var listHeaderGrid = new Grid { RowSpacing = 0 };
            listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            listHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            listHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
            Grid.SetRow(listHeaderGrid, 0);
            listHeaderGrid.Children.Add(sortLayout);
            listHeaderGrid.Children.Add(swipeHintLabel);
            listHeaderGrid.Children.Add(separator);

            // Category list
            listView = new SfListView
            {
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.Height,
                IsStickyHeader = true,
                SelectionBackgroundColor = Color.Khaki,
                SelectionGesture = TouchGesture.Tap,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single,
                LayoutManager = new GridLayout { SpanCount = 2 },
                ItemSize = PlatformValue(IdiomValue(100d, 140d), IdiomValue(100d, 140d)),
                SwipeOffset = IdiomValue(100d, 200d, 200d),
                SwipeThreshold = IdiomValue(50d, 100d, 100d),
                ItemTemplate = CreateCategoryItemTemplate()
            };
            Grid.SetRow(listView, 1);
            listView.SetBinding(SfListView.ItemsSourceProperty, "Categories");
            listView.SetBinding(SfListView.SelectedItemProperty, "SelectedCategory", BindingMode.OneWay);
            listView.SelectionChanged += Handle_SelectionChanged;
            listView.SwipeEnded += Handle_SwipeEnded;
            listView.SwipeStarted += Handle_SwipeStarted;
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("listView", listView);
            RightSwipeTemplate = new DataTemplate(new RightSwipeTemplateFactory { parentValues = new object[] { this } }.LoadDataTemplate);
            listView.RightSwipeTemplate = RightSwipeTemplate;

            var contentGrid = new Grid { RowSpacing = 10 };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.Children.Add(listHeaderGrid);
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
            var colPrimStop = new Xamarin.Forms.PancakeView.GradientStop { Offset = 0f };
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)colPrimStop).SetDynamicResource(Xamarin.Forms.PancakeView.GradientStop.ColorProperty, "colPrim");
            var accentStop = new Xamarin.Forms.PancakeView.GradientStop { Offset = 1f };
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)accentStop).SetDynamicResource(Xamarin.Forms.PancakeView.GradientStop.ColorProperty, "Accent");
            var gradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
            gradientStops.Add(colPrimStop);
            gradientStops.Add(accentStop);

            var addTap = new TapGestureRecognizer();
            addTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddCategoryCommand");

            var addIcon = new Label
            {
                FontFamily = (string)AppResource("FontAwesome"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "\uF067",
                TextColor = (Color)AppResource("Gray-White"),
                VerticalOptions = LayoutOptions.Center
            };

            var addButton = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(0, 0, 16, 10),
                CornerRadius = new CornerRadius(28),
                BackgroundGradientStartPoint = new Point(0, 0),
                BackgroundGradientEndPoint = new Point(1, 0),
                HeightRequest = 56,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 56,
                BackgroundGradientStops = gradientStops,
                Content = addIcon
            };
            addButton.GestureRecognizers.Add(addTap);

            var pageGrid = new Grid();
            pageGrid.Children.Add(mainGrid);
            pageGrid.Children.Add(addButton);

            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.Children.Add(pageGrid);

            Content = rootGrid;
        }

        /// <summary>
        /// The hidden label carries NameSortValue; when its text equals direction ("-1", "0" or
        /// "1"), the icon label shows the matching glyph.
        /// </summary>
        private DataTrigger SortDirectionTrigger(string direction, string icon)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Text", source: LabelSortDirection),
                Value = direction
            };
            trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = icon });
            return trigger;
        }

        private static object AppResource(string key)
        {
            // The resource indexer throws for a key that is not defined.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Platforms other than Android and iOS get other; for example, the search frame's corner
        /// radius becomes -1.
        /// </summary>
        private static T PlatformValue<T>(T android, T iOS, T other = default(T))
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return other;
            }
        }

        /// <summary>
        /// Unlisted idioms always get default(T). Omitted desktop arguments also give default, so
        /// ItemSize is 0 on desktop.
        /// </summary>
        private static T IdiomValue<T>(T phone, T tablet, T desktop = default(T))
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                case TargetIdiom.Desktop:
                    return desktop;
                default:
                    return default(T);
            }
        }


        private DataTemplate CreateCategoryItemTemplate()
        {
            // The factory runs once per displayed item, building a fresh card whose name wraps to
            // at most two lines.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = (Style)LookupStaticResource("CategoryNameStyle")
                };
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var border = new Border
                {
                    Thickness = 2
                };
                ((IDynamicResourceHandler)border).SetDynamicResource(Border.ColorProperty, "Gray-300");

                var card = new PancakeView
                {
                    Margin = new Thickness(5, 2, 5, 3),
                    Padding = new Thickness(5, 15),
                    BackgroundColor = (Color)LookupStaticResource("Gray-White"),
                    CornerRadius = 6,
                    Border = border,
                    Content = nameLabel
                };
                Grid.SetRow(card, 1);

                return card;
            });
        }

        private object LookupStaticResource(string key)
        {
            // Page resources are checked first, then app-wide resources; a key missing from both
            // throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
