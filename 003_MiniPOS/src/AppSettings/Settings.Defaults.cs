using Fiskalizacija.Models;
using MiniPOS.Entity;

namespace MiniPOS.AppSettings
{
    /// <summary>
    /// What a screen shows while nothing is picked. The defaults have no Id, so a filter built
    /// from them takes every row.
    /// </summary>
    public static partial class Settings
    {
        public static Category DefaultCategory => new Category { Name = "Sve kategorije" };

        public static Unit DefaultUnit => new Unit { Name = "Sve jedinice mjere" };

        public static Customer DefaultCustomer => new Customer { Name = "Krajnji kupac" };

        public static Supplier DefaultSupplier => new Supplier { Name = "Bez dobavljača" };

        /// <summary>
        /// The operator picked on the sale screen.
        /// </summary>
        public static Operater DefaultOperater { get; set; }

        /// <summary>
        /// The store's company as the seller on bills; set when the store settings are loaded.
        /// </summary>
        public static SellerDto DefaultSeller { get; set; }
    }
}
