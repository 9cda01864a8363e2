// Stands in for Syncfusion.SfComboBox.XForms' SfComboBox: a Picker over DataSource showing DisplayMemberPath.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : Picker
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).SetItems((IEnumerable)n));
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((Picker)b).ItemDisplayBinding = string.IsNullOrEmpty((string)n) ? null : new Binding((string)n));
        public static readonly BindableProperty IsEditableModeProperty = BindableProperty.Create(nameof(IsEditableMode), typeof(bool), typeof(SfComboBox), false);

        public SfComboBox()
        {
            SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(SelectedItem));
        }

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        /// <summary>
        /// IsEditableMode is only stored here: the Picker never lets the user type text, whereas in
        /// Syncfusion's combo box true makes the text field editable.
        /// </summary>
        public bool IsEditableMode { get => (bool)GetValue(IsEditableModeProperty); set => SetValue(IsEditableModeProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        // New items keep the selected item when they still hold it.
        void SetItems(IEnumerable items)
        {
            var selected = SelectedItem;
            ItemsSource = items as IList ?? items?.Cast<object>().ToList();
            if (selected != null && ItemsSource?.Contains(selected) == true)
                SelectedItem = selected;
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value) { Value = value; }
        public object Value { get; }
    }
}

namespace Syncfusion.SfComboBox.XForms
{
    public enum ComboBoxMode { Suggest, Append, SuggestAppend }
}
