/*
 * Horizontal row of expanding text buttons. Assigning Children rebuilds them, and a click sets
 * ItemSelected to that button's text. Each change of ItemSelected bolds the matching button and
 * raises SelectedItemChanged.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace MiniPOS.UserControls
{
    /// <summary>
    /// A row of buttons, one per text in Children; the chosen one is ItemSelected and raises
    /// SelectedItemChanged.
    /// </summary>
    public class SegmentedControl : ContentView
    {
        private readonly StackLayout _buttons = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private List<string> _children = new List<string>();
        private string _itemSelected;

        public event System.EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        public SegmentedControl()
        {
            Content = _buttons;
        }

        public List<string> Children
        {
            get { return _children; }
            set
            {
                // Null becomes an empty list. Only assigning a new list rebuilds the buttons;
                // adding to the returned list does not.
                _children = value ?? new List<string>();
                _buttons.Children.Clear();
                foreach (var text in _children)
                {
                    var button = new Button { Text = text, HorizontalOptions = LayoutOptions.FillAndExpand };
                    button.Clicked += (sender, e) => ItemSelected = text;
                    _buttons.Children.Add(button);
                }
                UpdateButtons();
            }
        }

        public string ItemSelected
        {
            get { return _itemSelected; }
            set
            {
                // Choosing the already selected text again raises no event.
                if (_itemSelected == value)
                    return;
                _itemSelected = value;
                UpdateButtons();
                // The index is the first match in Children, or -1 if the text was set from code
                // and has no button.
                SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(value, _children.IndexOf(value)));
            }
        }

        private void UpdateButtons()
        {
            foreach (Button button in _buttons.Children)
            {
                // Matching is by text, so buttons with duplicate texts are bolded together.
                button.FontAttributes = button.Text == _itemSelected ? FontAttributes.Bold : FontAttributes.None;
            }
        }
    }
}
