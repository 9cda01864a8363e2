using System;

namespace MiniPOS.Views.MenuItems
{
    /// <summary>
    /// Plain menu entry; TargetType is a Type, not an instance, so each selection can construct its
    /// page.
    /// </summary>
    public class MainMenuItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public bool Enabled { get; set; }
        public Type TargetType { get; set; }
    }
}
