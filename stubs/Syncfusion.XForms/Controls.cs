// Stands in for Syncfusion's SfTabView, SfChart, SfPopupLayout and SfBusyIndicator (Syncfusion.XForms): plain content views.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabItem : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    // A row of tab headers (buttons) above the content of the selected tab.
    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfTabView)b).ShowSelected());

        readonly StackLayout headers = new StackLayout { Orientation = StackOrientation.Horizontal };
        readonly ContentView selected = new ContentView();

        public SfTabView()
        {
            Content = new StackLayout { Children = { headers, selected } };
            Items.CollectionChanged += (s, e) =>
            {
                headers.Children.Clear();
                foreach (var item in Items)
                {
                    var header = new Button { BindingContext = item };
                    header.SetBinding(Button.TextProperty, nameof(SfTabItem.Title));
                    header.Clicked += (b, a) => SelectedIndex = Items.IndexOf((SfTabItem)((Button)b).BindingContext);
                    headers.Children.Add(header);
                    SetInheritedBindingContext(item, BindingContext);
                }
                ShowSelected();
            };
        }

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
                SetInheritedBindingContext(item, BindingContext);
        }

        void ShowSelected() => selected.Content = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex].Content : null;
    }
}

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Only a Title is kept and nothing is drawn, unlike Syncfusion's SfChart, which renders its
    /// axes and series.
    /// </summary>
    public class SfChart : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfChart), null);
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    }
}

namespace Syncfusion.XForms.PopupLayout
{
    // Shows PopupView over its content while IsOpen.
    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { var p = (SfPopupLayout)b; if (p.PopupView != null) p.PopupView.IsVisible = (bool)n; });
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(View), typeof(SfPopupLayout), null);

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public View PopupView { get => (View)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }

        public void Show() => IsOpen = true;
        public void Dismiss() => IsOpen = false;
    }
}

namespace Syncfusion.SfBusyIndicator.XForms
{
    // While busy, the screen shows the loading indicator with Title.
    public class SfBusyIndicator : ContentView
    {
        /// <summary>
        /// This view draws nothing. Setting IsBusy sends the Screen.Loading message with Title, or
        /// an empty string, when busy, and null when not. Syncfusion's indicator draws its own
        /// animation instead.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false,
            propertyChanged: (b, o, n) => MessagingCenter.Send<object, string>(b, "Screen.Loading", (bool)n ? ((SfBusyIndicator)b).Title ?? string.Empty : null));
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator), null);

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    }
}
