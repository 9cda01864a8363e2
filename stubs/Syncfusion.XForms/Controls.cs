// Stands in for Syncfusion's SfTabView, SfChart, SfPopupLayout and SfBusyIndicator (Syncfusion.XForms): plain content views.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabItem : BindableObject
    {
        public string Title { get; set; }
        public View Content { get; set; }
    }

    // Shows the content of the selected tab.
    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfTabView)b).ShowSelected());

        public SfTabView()
        {
            Items.CollectionChanged += (s, e) => ShowSelected();
        }

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        void ShowSelected() => Content = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex].Content : null;
    }
}

namespace Syncfusion.SfChart.XForms
{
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
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false,
            propertyChanged: (b, o, n) => MessagingCenter.Send<object, string>(b, "Screen.Loading", (bool)n ? ((SfBusyIndicator)b).Title ?? string.Empty : null));
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator), null);

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    }
}
