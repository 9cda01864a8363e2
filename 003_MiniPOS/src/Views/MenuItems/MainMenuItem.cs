using System;
using System.ComponentModel;

namespace MiniPOS.Views.MenuItems
{
    /// <summary>
    /// Menu entry; TargetType is a Type, not an instance, so each selection can construct its
    /// page. Enabled raises a change, as it is set after the menu is shown.
    /// </summary>
    public class MainMenuItem : INotifyPropertyChanged
    {
        bool _enabled;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Title { get; set; }
        public string Icon { get; set; }
        public bool Enabled { get => _enabled; set { _enabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled))); } }
        public Type TargetType { get; set; }
    }
}
