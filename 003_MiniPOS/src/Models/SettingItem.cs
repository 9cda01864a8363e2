using System;

namespace MiniPOS.Models
{
    /// <summary>
    /// An entry of the settings list; tapping it opens a page of type Type.
    /// </summary>
    public class SettingItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public Type Type { get; set; }
    }
}
