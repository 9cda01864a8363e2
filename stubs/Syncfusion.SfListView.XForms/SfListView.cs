// Stands in for Syncfusion.SfListView.XForms' SfListView: rows from ItemsSource, selection, tap and swipe events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum TouchGesture { Tap, DoubleTap, Hold }

    public abstract class LayoutBase : BindableObject { }

    public class LinearLayout : LayoutBase { }

    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable>(nameof(ItemsSource), null);
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), null);
        public static readonly BindableProperty LeftSwipeTemplateProperty = Create<DataTemplate>(nameof(LeftSwipeTemplate), null);
        public static readonly BindableProperty RightSwipeTemplateProperty = Create<DataTemplate>(nameof(RightSwipeTemplate), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectedItemsProperty = Create<ObservableCollection<object>>(nameof(SelectedItems), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionGestureProperty = Create(nameof(SelectionGesture), TouchGesture.Tap);
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), Color.Default);
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty FocusBorderThicknessProperty = Create(nameof(FocusBorderThickness), default(Thickness));
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), default(Thickness));
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 48d);
        public static readonly BindableProperty IsStickyHeaderProperty = Create(nameof(IsStickyHeader), false);
        public static readonly BindableProperty AllowSwipingProperty = Create(nameof(AllowSwiping), false);
        public static readonly BindableProperty SwipeOffsetProperty = Create(nameof(SwipeOffset), 0d);
        public static readonly BindableProperty SwipeThresholdProperty = Create(nameof(SwipeThreshold), 0d);
        public static readonly BindableProperty LayoutManagerProperty = Create<LayoutBase>(nameof(LayoutManager), null);

        static BindableProperty Create<T>(string name, T value, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(name, typeof(T), typeof(SfListView), value, mode);

        readonly StackLayout swipeView = new StackLayout();
        bool selecting;

        public SfListView()
        {
            SelectedItems = new ObservableCollection<object>();
            // The content is only the container for swipe templates: no row is drawn from
            // ItemTemplate, and the sizing, spacing, layout, sticky-header and selection-colour
            // properties are only stored, whereas Syncfusion's list renders a row for each item.
            Content = swipeView;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate LeftSwipeTemplate { get => (DataTemplate)GetValue(LeftSwipeTemplateProperty); set => SetValue(LeftSwipeTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get => (ObservableCollection<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public Thickness FocusBorderThickness { get => (Thickness)GetValue(FocusBorderThicknessProperty); set => SetValue(FocusBorderThicknessProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public double SwipeOffset { get => (double)GetValue(SwipeOffsetProperty); set => SetValue(SwipeOffsetProperty, value); }
        public double SwipeThreshold { get => (double)GetValue(SwipeThresholdProperty); set => SetValue(SwipeThresholdProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }

        // The row last touched by a tap or a swipe.
        public object CurrentItem { get; private set; }
        public bool IsCustomScrollingEnabled { get; set; }
        public Syncfusion.DataSource.DataSource DataSource { get; } = new Syncfusion.DataSource.DataSource();
        public Predicate<object> Filter { get => DataSource.Filter; set => DataSource.Filter = value; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        // The rows shown: the items of ItemsSource that pass the filter, in their order.
        public IList<object> Rows => DataSource.Apply(ItemsSource);

        /// <summary>
        /// Rows applies Filter on every read, so a new filter shows at once here without this call,
        /// unlike Syncfusion, where a filter takes effect only after a refresh; in this stub the
        /// call just raises a property change for Rows.
        /// </summary>
        public void RefreshFilter() => OnPropertyChanged(nameof(Rows));

        public void ResetFilter()
        {
            DataSource.Filter = null;
            DataSource.SearchExpression = null;
            RefreshFilter();
        }

        /// <summary>
        /// Nothing scrolls and position and animated are ignored: the call only records the item as
        /// CurrentItem, while Syncfusion's list brings the item into view.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated = true) => CurrentItem = item;

        public void ResetSwipe(bool animated = true) => swipeView.Children.Clear();

        // Touch on row `index`: the tap, then the selection the mode allows when the selection gesture is a tap.
        public void ScreenTapRow(int index)
        {
            var item = Rows[index];
            CurrentItem = item;
            ResetSwipe();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item, index));
            // No screen method here stands for a double tap, so a DoubleTap selection gesture
            // never selects in this stub, whereas Syncfusion's list selects on a double tap in
            // that mode.
            if (SelectionGesture == TouchGesture.Tap)
                Select(item);
        }

        // Long press on row `index`: the selection when the selection gesture is a hold.
        public void ScreenHoldRow(int index)
        {
            var item = Rows[index];
            CurrentItem = item;
            ResetSwipe();
            if (SelectionGesture == TouchGesture.Hold)
                Select(item);
        }

        void Select(object item)
        {
            if (SelectionMode == SelectionMode.None)
                return;

            var added = new List<object>();
            var removed = new List<object>();
            bool selected = SelectedItems.Contains(item);
            if (SelectionMode == SelectionMode.Multiple || SelectionMode == SelectionMode.SingleDeselect && selected)
            {
                (selected ? removed : added).Add(item);
            }
            else
            {
                if (selected)
                    return;
                removed.AddRange(SelectedItems);
                added.Add(item);
            }

            var changing = new ItemSelectionChangingEventArgs(added, removed);
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
                return;
            selecting = true;
            try
            {
                foreach (var r in removed)
                    SelectedItems.Remove(r);
                foreach (var a in added)
                    SelectedItems.Add(a);
                SelectedItem = added.Count > 0 ? item : SelectedItems.LastOrDefault();
            }
            finally { selecting = false; }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(added, removed));
        }

        // SelectedItem set by code or binding: null clears the selection, an item joins it (alone unless Multiple).
        void OnSelectedItemChanged(object item)
        {
            if (selecting || SelectedItems == null)
                return;
            if (item == null || SelectionMode != SelectionMode.Multiple)
                SelectedItems.Clear();
            if (item != null && !SelectedItems.Contains(item))
                SelectedItems.Add(item);
        }

        // Swipe on row `index` when swiping is allowed: a swipe to the left shows the right swipe template,
        // else a swipe to the right shows the left one; the template is bound to the row's item.
        public void ScreenSwipe(int index)
        {
            if (!AllowSwiping)
                return;
            var item = Rows[index];
            var template = RightSwipeTemplate ?? LeftSwipeTemplate;
            // Each list swipes one way only: with a right swipe template every swipe counts as to
            // the left, and only a list with just a left template swipes right, while on a device
            // the user's gesture sets the direction.
            var direction = RightSwipeTemplate != null || LeftSwipeTemplate == null ? SwipeDirection.Left : SwipeDirection.Right;
            CurrentItem = item;
            ResetSwipe();
            var started = new SwipeStartedEventArgs(item, index, direction);
            SwipeStarted?.Invoke(this, started);
            if (started.Cancel)
                return;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            if (template?.CreateContent() is View view)
            {
                view.BindingContext = item;
                swipeView.Children.Add(view);
            }
            var ended = new SwipeEndedEventArgs(item, index, direction, SwipeOffset);
            SwipeEnded?.Invoke(this, ended);
            if (ended.Handled)
                ResetSwipe();
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData, int itemIndex) { ItemData = itemData; ItemIndex = itemIndex; }
        public object ItemData { get; }
        public int ItemIndex { get; }
    }

    public class ItemSelectionChangingEventArgs : EventArgs
    {
        public ItemSelectionChangingEventArgs(IList<object> addedItems, IList<object> removedItems) { AddedItems = addedItems; RemovedItems = removedItems; }
        public IList<object> AddedItems { get; }
        public IList<object> RemovedItems { get; }
        public bool Cancel { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems) { AddedItems = addedItems; RemovedItems = removedItems; }
        public IList<object> AddedItems { get; }
        public IList<object> RemovedItems { get; }
    }

    // Direction is Xamarin.Forms' SwipeDirection: files that import both namespaces compare it unqualified.
    public class SwipeStartedEventArgs : EventArgs
    {
        public SwipeStartedEventArgs(object itemData, int itemIndex, SwipeDirection direction) { ItemData = itemData; ItemIndex = itemIndex; Direction = direction; }
        public object ItemData { get; }
        public int ItemIndex { get; }
        public SwipeDirection Direction { get; }
        public bool Cancel { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public SwipeEndedEventArgs(object itemData, int itemIndex, SwipeDirection direction, double offset)
        {
            ItemData = itemData; ItemIndex = itemIndex; Direction = direction; Offset = offset;
        }
        public object ItemData { get; }
        public object DataItem => ItemData;
        public int ItemIndex { get; }
        public SwipeDirection Direction { get; }
        public double Offset { get; set; }
        public bool Handled { get; set; }
    }
}

namespace Syncfusion.ListView.XForms.Helpers
{
    public static class ListViewHelper
    {
        public static int IndexOf(this SfListView listView, object item) => listView.Rows.IndexOf(item);
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class ListViewControlHelper
    {
        public static object RowAt(this SfListView listView, int index) => listView.Rows[index];
    }
}
