/*
 * Each getter builds a new list on every read, so editing one returned list or its items never
 * affects another read.
 */
using System.Collections.Generic;
using MiniPOS.ViewModels;

namespace MiniPOS.AppSettings
{
    /// <summary>
    /// The choices offered on the customer screen, made anew for each screen.
    /// </summary>
    public static partial class Settings
    {
        /// <summary>
        /// The Ids are fixed at 1 and 2, so a stored Id maps back to the same entry each time.
        /// </summary>
        public static IEnumerable<CustomerTypeViewModel> CustomerTypes => new List<CustomerTypeViewModel>
        {
            new CustomerTypeViewModel { Id = 1, Name = "Fizičko lice" },
            new CustomerTypeViewModel { Id = 2, Name = "Pravno lice" }
        };

        public static IEnumerable<OrganizationUnitViewModel> OrganizationUnits => new List<OrganizationUnitViewModel>
        {
            new OrganizationUnitViewModel { Id = 1, Name = "Sjedište" },
            new OrganizationUnitViewModel { Id = 2, Name = "Poslovna jedinica" }
        };

        /// <summary>
        /// Discount choices are percents in steps of five, from 0 to 20.
        /// </summary>
        public static IEnumerable<DiscountRateViewModel> DiscountRates => new List<DiscountRateViewModel>
        {
            new DiscountRateViewModel { DiscountRate = 0 },
            new DiscountRateViewModel { DiscountRate = 5 },
            new DiscountRateViewModel { DiscountRate = 10 },
            new DiscountRateViewModel { DiscountRate = 15 },
            new DiscountRateViewModel { DiscountRate = 20 }
        };
    }
}
