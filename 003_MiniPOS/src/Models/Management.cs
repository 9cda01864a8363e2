/*
 * Defines the fixed list of entries on the management screen. Each entry pairs a title,
 * description and icon with the page type it opens.
 */
using System;
using System.Collections.Generic;
using MiniPOS.Resources.Texts;
using MiniPOS.Views.Managements;

namespace MiniPOS.Models
{
    /// <summary>
    /// An entry of the management screen; tapping it opens a new page of Type.
    /// </summary>
    public class Management
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public Type Type { get; set; }

        /// <summary>
        /// Built once, when the type is first used, so every caller shares these five entries in
        /// this order. The AppResources titles are read at that moment and do not follow a later
        /// culture change.
        /// </summary>
        public static IEnumerable<Management> All { get; } = new List<Management>
        {
            new Management { Title = "Artikli", Description = "Pregled, unos i izmjena artikala", Icon = "file.png", Type = typeof(ProductsView) },
            new Management { Title = AppResources.CategoriesTitle, Description = "Kategorije artikala", Icon = "shapes.png", Type = typeof(CategoryView) },
            new Management { Title = AppResources.UnitsTitle, Description = "Jedinice mjere artikala", Icon = "warehouse_black.png", Type = typeof(UnitView) },
            new Management { Title = "Kupci", Description = "Pregled, unos i izmjena kupaca", Icon = "user1.png", Type = typeof(CustomersView) },
            new Management { Title = AppResources.SuppliersTitle, Description = "Pregled, unos i izmjena dobavljača", Icon = "in.png", Type = typeof(SuppliersView) }
        };
    }
}
