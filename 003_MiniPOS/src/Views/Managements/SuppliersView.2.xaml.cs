using MiniPOS.Resources.Texts;
using MiniPOS.UserControls;
using MiniPOS.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Pancake = Xamarin.Forms.PancakeView;

namespace MiniPOS.Views.Managements
{
  public partial class SuppliersView : ContentPage
  {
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
      supplierListView.ItemTemplate = new DataTemplate(new SupplierItemTemplate { root = this }.LoadDataTemplate);
      RightSwipeTemplate = new DataTemplate(new RightSwipeItemTemplate { root = this }.LoadDataTemplate);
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

    private DataTrigger CreateSortDirectionTrigger(string sortValue, string icon)
    {
      // Binds to the hidden label's Text, so the icon switches only when NameSortValue reads
      // exactly "-1", "0" or "1".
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
      // A missing key throws rather than returning null.
      return Application.Current.Resources[key];
    }

    private static T PlatformValue<T>(T android, T iOS)
    {
      switch (Device.RuntimePlatform)
      {
        case Device.Android:
          return android;
        case Device.iOS:
          return iOS;
        // Any platform other than Android or iOS gets default(T), so sizes become 0 and colors
        // default.
        default:
          return default(T);
      }
    }
  }
}
