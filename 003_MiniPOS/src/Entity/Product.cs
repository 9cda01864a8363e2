/*
 * Locally stored product that can be filled from a synced API product record. BindData copies the
 * DTO's scalar fields and relation ids onto the entity. The Unit, Tax, Category and Supplier
 * objects are not loaded by it, only their ids are set. The name fields marked ignore are never
 * written to the database.
 */
using SQLiteNetExtensions.Attributes;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Product : Base.BaseModel, Models.ISyncTable<DataModel.DTO.Apis.ProductDto>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public byte[] Image { get; set; }

        public string CategoryId { get; set; }

        public string SupplierId { get; set; }

        public string ThumbnailUrl { get; set; }

        [ForeignKey(typeof(Unit))]
        public string UnitId { get; set; }

        [ForeignKey(typeof(Tax))]
        public string TaxId { get; set; }

        public int MinQuantity { get; set; }

        public float Price { get; set; }

        public float TaxRate { get; set; }

        [SQLite.Ignore]
        public string PriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(Price);

        public float PurchasePrice { get; set; }

        [SQLite.Ignore]
        public string PurchasePriceStr => Helpers.CurrencyHelpers.FormatPriceWithoutSymbol(PurchasePrice);



        [ManyToOne(CascadeOperations = CascadeOperation.All)]
        public Unit Unit { get; set; }

        [ManyToOne]
        public Tax Tax { get; set; }

        [ManyToOne]
        public Category Category { get; set; }

        [ManyToOne]
        public Supplier Supplier { get; set; }

        public string Description { get; set; }


        /// <summary>
        /// Not stored; these display names hold whatever the caller assigns.
        /// </summary>
        [SQLite.Ignore]
        public string UnitName { get; set; }

        [SQLite.Ignore]
        public string CategoryName { get; set; }

        [SQLite.Ignore]
        public string SupplierName { get; set; }

        [SQLite.Ignore]
        public string TaxName { get; set; }

        /// <summary>
        /// Overwrites Id as well, so binding a DTO into an existing instance makes it that product.
        /// </summary>
        public async Task BindData(DataModel.DTO.Apis.ProductDto apiDto, Infrastructure.DbContext dbContext)
        {
            Id = apiDto.Id;
            Name = apiDto.Name;
            Code = apiDto.Code;
            ThumbnailUrl = apiDto.ThumbnailUrl;
            // A missing price becomes 0, and both prices are narrowed to single precision.
            Price = (float)apiDto.Price.GetValueOrDefault();
            PurchasePrice = (float)apiDto.PurchasePrice.GetValueOrDefault();
            MinQuantity = apiDto.MinQty;
            Description = apiDto.Description;
            CategoryId = apiDto.CategoryId;
            UnitId = apiDto.UnitId;
            SupplierId = apiDto.SupplierId;
            // A missing tax rate is stored as 0.
            TaxRate = (float)(apiDto.TaxRate ?? 0);
            TaxId = apiDto.TaxId;

            // Awaits an already finished task, so the method completes without yielding.
            await Task.FromResult(true);
        }
    }
}
