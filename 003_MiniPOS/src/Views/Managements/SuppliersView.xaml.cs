/*
 * Code-built supplier list page, used both to manage suppliers and to pick one for another page.
 * InitializeComponent builds the styles, a search bar, a sort header, a swipeable list and an add
 * button, and hands event handlers and bindings to the auto-wired SuppliersViewModel. OnAppearing
 * gives the list view to the view model and loads data. When the page was opened from a stock-in,
 * purchase-order, products or add-product page, a row selection makes the view model go back.
 * OnDisappearing then sends the picked supplier, or the default one, to that page through
 * MessagingCenter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms.Internals;
using Pancake = Xamarin.Forms.PancakeView;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuppliersView : ContentPage
    {
        /// <summary>
        /// Hidden label whose Text follows the view model's NameSortValue; it only exists so the
        /// sort icon's triggers have a value to compare.
        /// </summary>
        private Label LabelSortDirection;
        private SfListView supplierListView;
        private DataTemplate RightSwipeTemplate;

        public SuppliersView()
        {
            InitializeComponent();
        }

        public SuppliersViewModel Context => (SuppliersViewModel) BindingContext;

        protected override void OnAppearing()
        {
            base.OnAppearing(); 
            
            // The view model gets the list view before LoadData runs, so it can work on the
            // control directly.
            Context.ListView = supplierListView;

            // Closes any row left swiped open from an earlier visit to the page.
            supplierListView?.ResetSwipe(false);
            
            // Loading is queued on the UI thread so the page can appear at once, and IsBusy and
            // the loaded list change on that thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;

                await Context.LoadData();
                
                IsBusy = false;
            });

        }
        
        protected override void OnDisappearing()
        {
            
            // This runs before the base call, while the navigation stack still holds this page and
            // the caller just below it.
            SendBackSelectedSupplier();
            
            base.OnDisappearing();
        }

        private void SendBackSelectedSupplier()
        {
            if (supplierListView.SelectedItem != null)
            {
                SendBackMessage(true);
                return;
            }

            SendBackMessage(false);
        }

        /// <summary>
        /// The caller is found by the page's ToString text, and the first match wins. Each caller
        /// gets its own message key. hasData picks between the selected row and
        /// Settings.DefaultSupplier, so the caller gets a supplier even with nothing chosen. If no
        /// name matches, no message is sent.
        /// </summary>
        private void SendBackMessage(bool hasData)
        {
            var list = Navigation.NavigationStack.ToList();
            // The second-to-last stack entry is the page that pushed this one. For example, stack
            // [Main, StockIn, Suppliers] gives StockIn.
            var previousPage = list.ElementAt(list.Count - 2);

            if (previousPage.ToString().Contains("StockInView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierStockInView);
                    return;
                }
                
                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierStockInView);
                return;
            }

            if (previousPage.ToString().Contains("PurchaseOrderView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierPurchaseOrderView);
                    return;
                }
                
                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierPurchaseOrderView);
                return;
            }

            if (previousPage.ToString().Contains("ProductsView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierProductsView);
                    return;
                }
                
                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierProductsView);
                return;
            }

            if (previousPage.ToString().Contains("AddProductView"))
            {
                if (hasData)
                {
                    MessagingCenter.Send(supplierListView.SelectedItem as Supplier, Settings.SelectedSupplierAddProductView);
                    return;
                }

                MessagingCenter.Send(Settings.DefaultSupplier, Settings.SelectedSupplierAddProductView);
            }
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke, including text set through the two-way ScannedText binding.
            await Context.SearchSupplier(e.NewTextValue);
        }


        #region Swipe administration features

        private void Handle_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // -1 marks that no swipe has finished yet, so the view model does not act on an old
            // row while a new swipe is under way.
            Context.ItemIndex = -1;
        }

        private void Handle_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Holds the row index of the swipe that just finished, for the edit and delete
            // commands.
            Context.ItemIndex = e.ItemIndex;
        }
        
        #endregion

        /// <summary>
        /// Picking a row only closes the page when it was opened as a picker. GoBack then leads to
        /// OnDisappearing, which sends the selection back. In other cases the selection only stays
        /// highlighted.
        /// </summary>
        private async void Handle_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var list = Navigation.NavigationStack.ToList();
            var previousPage = list.ElementAt(list.Count - 2);
            
            if (previousPage.ToString().Contains("StockInView") ||
                previousPage.ToString().Contains("PurchaseOrderView") ||
                previousPage.ToString().Contains("ProductsView") ||
                previousPage.ToString().Contains("AddProductView"))
            {
                await Context.GoBack();
            } 
        }

    /// <summary>
    /// Styles are stored in Resources first because each list row reads them by key when it is
    /// created. LabelSortDirection and supplierListView are assigned here before anything that
    /// binds to them as a source. The swipe template's tap recognizers and the sort triggers
    /// capture these fields.
    /// </summary>
    private void InitializeComponent()
    {
      var supplierNameStyle = new Style(typeof(Label));
      supplierNameStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetAppResource("PoppinsMedium") });
      supplierNameStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetAppResource("MidMediumSize") });
      supplierNameStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
      supplierNameStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
      supplierNameStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
      supplierNameStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetAppResource("colPrim") });

      var supplierEmailStyle = new Style(typeof(Label));
      supplierEmailStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetAppResource("PoppinsRegular") });
      supplierEmailStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetAppResource("LittleSize") });
      supplierEmailStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
      supplierEmailStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
      supplierEmailStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 0, 0) });
      supplierEmailStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetAppResource("BlackColor") });

      var phoneNumberStyle = new Style(typeof(Label));
      phoneNumberStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetAppResource("PoppinsRegular") });
      phoneNumberStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = GetAppResource("LittleSize") });
      phoneNumberStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
      phoneNumberStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
      phoneNumberStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
      phoneNumberStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetAppResource("colAcc") });

      var resources = new ResourceDictionary();
      resources.Add("SupplierNameStyle", supplierNameStyle);
      resources.Add("SupplierEmailStyle", supplierEmailStyle);
      resources.Add("PhoneNumberStyle", phoneNumberStyle);
      Resources = resources;

      Title = AppResources.SuppliersTitle;
      SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

      var rootGrid = new Grid { RowSpacing = 0 };
      rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
      rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

      var outerGrid = new Grid();
      var contentGrid = new Grid();

      var mainGrid = new Grid { RowSpacing = 0 };
      mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

      var headerGrid = new Grid
      {
        Padding = new Thickness(15, 0, 15, 25),
        HeightRequest = PlatformValue(46d, 56d)
      };
      Grid.SetRow(headerGrid, 0);
      headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "colPrim");

      var searchFrame = new Frame
      {
        Margin = new Thickness(0),
        Padding = new Thickness(10, 0),
        CornerRadius = PlatformValue(23f, 28f),
        HeightRequest = PlatformValue(46d, 56d)
      };
      searchFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-White");

      var searchBar = new SearchBar
      {
        Margin = new Thickness(5, 5, 10, 5),
        FontFamily = (string)GetAppResource("NunitoItalic"),
        FontSize = 14,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Placeholder = AppResources.SupplierSearchPlaceHolder,
        VerticalOptions = LayoutOptions.CenterAndExpand,
        PlaceholderColor = PlatformValue(Color.DarkGray, default(Color)),
        BackgroundColor = PlatformValue((Color)GetAppResource("WhiteColor"), Color.Transparent),
        TextColor = PlatformValue((Color)GetAppResource("BlackColor"), (Color)GetAppResource("BlackColor")),
        CancelButtonColor = PlatformValue((Color)GetAppResource("BlackColor"), (Color)GetAppResource("BlackColor"))
      };
      searchBar.SetBinding(SearchBar.TextProperty, "ScannedText", BindingMode.TwoWay);
      searchBar.TextChanged += SearchBar_OnTextChanged;

      searchFrame.Content = searchBar;
      headerGrid.Children.Add(searchFrame);
      mainGrid.Children.Add(headerGrid);

      var listContainer = new Pancake.PancakeView
      {
        Margin = new Thickness(0, -15, 0, 0),
        Padding = new Thickness(10, 10),
        CornerRadius = new CornerRadius(20, 20, 0, 0),
        VerticalOptions = LayoutOptions.FillAndExpand
      };
      Grid.SetRow(listContainer, 1);
      listContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainWrapperBackgroundColor");

      var listLayout = new StackLayout { Spacing = 10 };

      var listHeaderGrid = new Grid
      {
        Padding = new Thickness(0, 5, 0, 0),
        HeightRequest = 30,
        VerticalOptions = LayoutOptions.End
      };
      listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

      var sortLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
      var sortTap = new TapGestureRecognizer();
      sortTap.SetBinding(TapGestureRecognizer.CommandProperty, "NameSortingCommand");
      sortLayout.GestureRecognizers.Add(sortTap);

      LabelSortDirection = new Label { IsVisible = false };
      LabelSortDirection.SetBinding(Label.TextProperty, "NameSortValue");
      sortLayout.Children.Add(LabelSortDirection);

      var sortIcon = new Label
      {
        Margin = new Thickness(10, 0),
        FontFamily = (string)GetAppResource("FontAwesome"),
        FontSize = 20,
        HorizontalOptions = LayoutOptions.StartAndExpand,
        Text = "\uF0DC",
        VerticalOptions = LayoutOptions.Center
      };
      sortIcon.SetDynamicResource(Label.TextColorProperty, "Gray-800");
      sortIcon.Triggers.Add(CreateSortDirectionTrigger("-1", "\uF0DC"));
      sortIcon.Triggers.Add(CreateSortDirectionTrigger("0", "\uF15D"));
      sortIcon.Triggers.Add(CreateSortDirectionTrigger("1", "\uF881"));
      sortLayout.Children.Add(sortIcon);

      var nameLabel = new Label
      {
        FontFamily = (string)GetAppResource("PoppinsRegular"),
        FontSize = 12,
        HorizontalOptions = LayoutOptions.StartAndExpand,
        Text = AppResources.Name,
        VerticalOptions = LayoutOptions.Center
      };
      nameLabel.SetDynamicResource(Label.TextColorProperty, "Gray-900");
      sortLayout.Children.Add(nameLabel);

      listHeaderGrid.Children.Add(sortLayout);

      var swipeHintLabel = new Label
      {
        FontFamily = (string)GetAppResource("PoppinsLight"),
        FontSize = 13,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        Text = "Swipe left to edit",
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetColumn(swipeHintLabel, 1);
      swipeHintLabel.SetDynamicResource(Label.TextColorProperty, "Gray-800");
      listHeaderGrid.Children.Add(swipeHintLabel);

      listLayout.Children.Add(listHeaderGrid);

      var divider = new BoxView { HeightRequest = 0.5 };
      divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-300");
      listLayout.Children.Add(divider);

      supplierListView = new SfListView
      {
        AllowSwiping = true,
        AutoFitMode = AutoFitMode.Height,
        IsStickyHeader = true,
        SelectionBackgroundColor = Color.Transparent,
        SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single,
        SwipeOffset = new OnIdiom<double> { Phone = 100, Tablet = 200, Desktop = 200 },
        SwipeThreshold = new OnIdiom<double> { Phone = 50, Tablet = 100, Desktop = 100 }
      };
      supplierListView.SetBinding(SfListView.ItemsSourceProperty, "Suppliers");
      supplierListView.SetBinding(SfListView.SelectedItemProperty, "SelectedSupplier", BindingMode.TwoWay);
      supplierListView.SelectionChanged += Handle_SelectionChanged;
      supplierListView.SwipeEnded += Handle_SwipeEnded;
      supplierListView.SwipeStarted += Handle_SwipeStarted;
      supplierListView.ItemTemplate = CreateSupplierItemTemplate();
      RightSwipeTemplate = new DataTemplate(CreateSupplierActionsView);
      supplierListView.RightSwipeTemplate = RightSwipeTemplate;
      listLayout.Children.Add(supplierListView);

      listContainer.Content = listLayout;
      mainGrid.Children.Add(listContainer);
      contentGrid.Children.Add(mainGrid);

      var addButton = new Pancake.PancakeView
      {
        Margin = new Thickness(0, 0, 16, 10),
        CornerRadius = new CornerRadius(28),
        HeightRequest = 56,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        VerticalOptions = LayoutOptions.EndAndExpand,
        WidthRequest = 56
      };

      var gradientStops = new Pancake.GradientStopCollection();
      var firstStop = new Pancake.GradientStop { Offset = 0f };
      ((IDynamicResourceHandler)firstStop).SetDynamicResource(Pancake.GradientStop.ColorProperty, "colPrim");
      gradientStops.Add(firstStop);
      var middleStop = new Pancake.GradientStop { Offset = 0.45f };
      ((IDynamicResourceHandler)middleStop).SetDynamicResource(Pancake.GradientStop.ColorProperty, "Accent");
      gradientStops.Add(middleStop);
      var lastStop = new Pancake.GradientStop { Offset = 1f };
      ((IDynamicResourceHandler)lastStop).SetDynamicResource(Pancake.GradientStop.ColorProperty, "Accent");
      gradientStops.Add(lastStop);
      addButton.BackgroundGradientStops = gradientStops;

      addButton.Shadow = new Pancake.DropShadow { BlurRadius = 2f };

      var addTap = new TapGestureRecognizer();
      addTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddSupplierCommand");
      addButton.GestureRecognizers.Add(addTap);

      var addIcon = new Label
      {
        FontFamily = (string)GetAppResource("FontAwesome"),
        FontSize = 16,
        HorizontalOptions = LayoutOptions.Center,
        Text = "\uF067",
        TextColor = (Color)GetAppResource("Gray-White"),
        VerticalOptions = LayoutOptions.Center
      };
      addButton.Content = addIcon;

      contentGrid.Children.Add(addButton);
      outerGrid.Children.Add(contentGrid);
      rootGrid.Children.Add(outerGrid);

      var loadingIndicator = new LoadingIndicator
      {
        HorizontalOptions = LayoutOptions.Fill,
        VerticalOptions = LayoutOptions.Fill
      };
      Grid.SetRowSpan(loadingIndicator, 2);
      loadingIndicator.SetBinding(LoadingIndicator.IsRunningProperty, "IsBusy", BindingMode.TwoWay);
      rootGrid.Children.Add(loadingIndicator);

      Content = rootGrid;
    }

    /// <summary>
    /// Switches the sort icon's glyph when the hidden label's text equals sortValue. The three
    /// calls cover the values "-1", "0" and "1".
    /// </summary>
    private DataTrigger CreateSortDirectionTrigger(string sortValue, string icon)
    {
      var trigger = new DataTrigger(typeof(Label))
      {
        Binding = new Binding("Text", source: LabelSortDirection),
        Value = sortValue
      };
      trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = icon });
      return trigger;
    }

    private static object GetAppResource(string key)
    {
      return Application.Current.Resources[key];
    }

    /// <summary>
    /// Picks the value for the running platform and falls back to default(T) elsewhere. For
    /// example, PlatformValue(46d, 56d) gives 46 on Android, 56 on iOS and 0 on any other platform.
    /// </summary>
    private static T PlatformValue<T>(T android, T iOS)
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

        private DataTemplate CreateSupplierItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The two 0.5-star rows share the height equally between name and phone. The third
                // row is a fixed 0.5 unit, used for the separator. Column 0 is a 60-wide blank
                // indent, so the text sits in column 1.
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
                    Style = (Style)Resources["SupplierNameStyle"],
                };
                lblName.SetBinding(Label.TextProperty, "Name");

                var lblPhoneNumber = new Label
                {
                    Style = (Style)Resources["PhoneNumberStyle"],
                };
                lblPhoneNumber.SetBinding(Label.TextProperty, "PhoneNumber");

                var line = new StackLayout
                {
                    HeightRequest = 0.5
                };
                line.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-400");

                grd.Children.Add(lblName, 1, 0);
                grd.Children.Add(lblPhoneNumber, 1, 1);

                grd.Children.Add(line, 0, 2);
                // The separator spans both columns so it runs under the indent as well.
                Grid.SetColumnSpan(line, 2);

                return grd;
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true takes over the hardware back button. The first press clears an active
            // search filter, and only a press with no filter pops the page.
            if (!string.IsNullOrEmpty(supplierListView.DataSource.SearchExpression))
            {
                supplierListView.DataSource.SearchExpression = string.Empty;
            }
            else
            {
                Navigation.PopAsync();
            }

            return true;
        }

        void supplierListView_SelectionChanging(System.Object sender, Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs e)
        {
            // A selection that adds no item, such as a clear, has nothing to scroll to.
            if (e.AddedItems.Count is 0)
                return;

            var view = sender as SfListView;
            view.ScrollTo(e.AddedItems[0], ScrollToPosition.Start);
        }

        /// <summary>
        /// The two star columns split the swipe area equally. With SwipeOffset 100 on a phone, edit
        /// and delete each get about 50 units, and about 100 each on a tablet.
        /// </summary>
        private View CreateSupplierActionsView()
        {
            var actionsGrid = new Grid();
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var editArea = new Grid
            {
                BackgroundColor = Color.LimeGreen,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(editArea, 0);
            editArea.GestureRecognizers.Add(CreateSupplierTapRecognizer("BindingContext.UpdateSupplierCommand"));
            editArea.Children.Add(CreateActionIcon("edit_white.png"));
            actionsGrid.Children.Add(editArea);

            var deleteArea = new Grid
            {
                BackgroundColor = Color.Red,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(deleteArea, 1);
            deleteArea.GestureRecognizers.Add(CreateSupplierTapRecognizer("BindingContext.DeleteSupplierCommand"));
            deleteArea.Children.Add(CreateActionIcon("Delete.png"));
            actionsGrid.Children.Add(deleteArea);

            return actionsGrid;
        }

        private TapGestureRecognizer CreateSupplierTapRecognizer(string commandPath)
        {
            var tapRecognizer = new TapGestureRecognizer();
            // The row's own binding context is its supplier, so the command is taken from the list
            // view's BindingContext, which is the page's view model. The "." binding then passes
            // the swiped supplier itself as the parameter.
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: supplierListView));
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tapRecognizer;
        }

        private static View CreateActionIcon(string imageFile)
        {
            var iconHolder = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // A fixed 28×28 size keeps both action icons the same size whatever the image files'
            // pixel sizes are.
            var icon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28,
                WidthRequest = 28,
                Source = ImageSource.FromFile(imageFile)
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);

            iconHolder.Children.Add(icon);
            return iconHolder;
        }
    }
}
