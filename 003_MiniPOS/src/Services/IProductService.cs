/*
 * Declares product and stock-balance operations: queries by predicate and by search input, barcode
 * lookup, insert, import, update and delete, stock-balance reads and writes keyed by product and
 * unit, bulk deletion of history and data, and bool existence checks that span categories, units,
 * suppliers, customers and stock balance.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IProductService
    {
        Task<ObservableCollection<Product>> GetAllProductAsync(Expression<Func<Product, bool>> expression);
        Task<Product> GetProductAsync(Expression<Func<Product, bool>> expression);
        Task<string> InsertProductAsync(Product product);
        Task ImportProductAsync(IEnumerable<Product> products);
        /// <summary>
        /// All three searches take the same SearchProductInput but return, in turn, a product
        /// collection, a single product and a collection of stock balances.
        /// </summary>
        Task<ObservableCollection<Product>> SearchProductAsync(DataModel.SearchProductInput searchProductInput);
        Task<Product> SearchProductBarcodeAsync(DataModel.SearchProductInput searchProductInput);
        Task<ObservableCollection<StockBalance>> SearchStockBalanceAsync(DataModel.SearchProductInput searchProductInput);

        Task UpdateProductAsync(Product product);
        Task DeleteProductAsync(string productId);
        Task<bool> IsProductExistInStockBalance(string productId);
        Task<List<Product>> GetProductWithChildrenAsync(Expression<Func<Product, bool>> expression);
        Task<List<StockBalance>> GetAllStockBalanceAsync(Expression<Func<StockBalance, bool>> expression);
        Task UpdateStockBalanceAsync(List<DataModel.StockBalanceItem> stockBalanceItems);
        /// <summary>
        /// A stock balance is addressed by both productId and unitId, here and in
        /// DeleteStockBalanceAsync.
        /// </summary>
        Task<StockBalance> GetStockBalanceByProduct(string productId, string unitId);
        Task UpdateStockBalance(StockBalance stockBalance);
        Task DeleteStockBalanceAsync(string productId, string unitId);
        Task<Product> GetSimpleProductAsync(Expression<Func<Product, bool>> expression);
        Task DeleteAllHistoryTransaction();
        /// <summary>
        /// keepSettings defaults to true, so a call without an argument asks to keep settings.
        /// </summary>
        Task DeleteAllData(bool keepSettings = true);

        /// <summary>
        /// All four checks take an id string and return a bool: categories and units are checked
        /// against products, suppliers against purchase orders, and customers against orders.
        /// </summary>
        Task<bool> IsCategoryContainsProduct(string categoryId);
        Task<bool> IsUnitContainsProduct(string unitId);
        Task<bool> IsSupplierExistsInPurchaseOrder(string supplierId);
        Task<bool> IsCustomerExistsInOrder(string customerId);
    }
}
