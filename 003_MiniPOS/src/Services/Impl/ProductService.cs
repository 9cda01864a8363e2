/*
 * Reads, searches and changes products and their per-product-and-unit stock balances, and answers
 * whether categories, units, suppliers, customers or products are still referenced by other
 * records. Search methods start from a predicate that is always true and add filters with And; the
 * repository then loads matching rows with their children. Products are soft-deleted by flag, and
 * both product searches leave flagged rows out. A stock balance is found by the pair of product id
 * and unit id. The two bulk methods send raw SQL deletes through the repositories, one table per
 * call, in a fixed order.
 */
using DataModel;
using MiniPOS.Entity;
using MiniPOS.Extensions;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    public class ProductService : IProductService
    {
        /// <summary>
        /// One repository for each table the service reads or clears; all are set once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly IProductRepository _productRepository;
        private readonly IOrderRepository _orderRepository;
        private readonly IOrderDetailRepository _orderDetailRepository;
        private readonly IPurchaseOrderRepository _purchaseOrderRepository;
        private readonly IPurchaseOrderDetailRepository _purchaseOrderDetailRepository;
        private readonly IStockBalanceRepository _stockBalanceRepository;
        private readonly ICategoryRepository _categoryRepository;
        private readonly ISupplierRepository _supplierRepository;
        private readonly ICustomerRepository _customerRepository;
        private readonly IUnitRepository _unitRepository;
        private readonly ISettingRepository _settingRepository;

        public ProductService(IProductRepository productRepository,
                              IOrderRepository orderRepository,
                              IOrderDetailRepository orderDetailRepository,
                              IPurchaseOrderRepository purchaseOrderRepository,
                              IPurchaseOrderDetailRepository purchaseOrderDetailRepository,
                              IStockBalanceRepository stockBalanceRepository,
                              ICategoryRepository categoryRepository,
                              IUnitRepository unitRepository,
                              ISupplierRepository supplierRepository,
                              ICustomerRepository customerRepository,
                              ISettingRepository settingRepository)
        {
            _productRepository = productRepository;
            _orderRepository = orderRepository;
            _orderDetailRepository = orderDetailRepository;
            _purchaseOrderRepository = purchaseOrderRepository;
            _purchaseOrderDetailRepository = purchaseOrderDetailRepository;
            _stockBalanceRepository = stockBalanceRepository;
            _categoryRepository = categoryRepository;
            _unitRepository = unitRepository;
            _supplierRepository = supplierRepository;
            _customerRepository = customerRepository;
            _settingRepository = settingRepository;
        }

        /// <summary>
        /// Loads products with their child rows. If the repository returns null, the caller gets an
        /// empty collection, so binding code never sees null.
        /// </summary>
        public async Task<System.Collections.ObjectModel.ObservableCollection<Product>> GetAllProductAsync(Expression<Func<Product, bool>> expression)
        {
            var products = await _productRepository.GetTableWithAllChildrenAsync(expression);

            return products?.ToObservableCollection() ?? new System.Collections.ObjectModel.ObservableCollection<Product>();
        }

        public async Task<Product> GetProductAsync(Expression<Func<Product, bool>> expression)
        {
            return await _productRepository.FindAsync(expression);
        }

        /// <summary>
        /// Matches the search text exactly against Code, ignoring case. Returns the first non-deleted
        /// match, or null.
        /// </summary>
        public async Task<Product> SearchProductBarcodeAsync(SearchProductInput searchProductInput)
        {
            // Starts from an always-true predicate so that each And only narrows it; with blank
            // search text, every non-deleted product is a candidate.
            Expression<Func<Product, bool>> expression = PredicateBuilder.True<Product>();

            expression = expression.And(x => x.Deleted == (int)Deleted.No);

            if (!string.IsNullOrWhiteSpace(searchProductInput.ProductName))
            {
                expression = expression.And(x => x.Code.ToLower() == searchProductInput.ProductName.ToLower());
            }

            // Children are loaded for every match even though only one is returned.
            var products = await _productRepository.GetTableWithAllChildrenAsync(expression);

            if (products != null)
            {
                // When several codes match after lowercasing, the result is whichever row the
                // repository returns first.
                return products.FirstOrDefault();
            }

            return null;
        }

        public async Task<System.Collections.ObjectModel.ObservableCollection<Product>> SearchProductAsync(SearchProductInput searchProductInput)
        {
            Expression<Func<Product, bool>> expression = PredicateBuilder.True<Product>();

            expression = expression.And(x => x.Deleted == (int)Deleted.No);

            if (!string.IsNullOrWhiteSpace(searchProductInput.ProductName))
            {
                // Substring match on either Name or Code, ignoring case: text "cola" matches Name
                // "Coca-Cola" as well as Code "COLA01".
                expression = expression.And(x => x.Name.ToLower().Contains(searchProductInput.ProductName.ToLower())  || x.Code.ToLower().Contains(searchProductInput.ProductName.ToLower()));
            }
            else
            {
                expression = expression.And(x => x.Code != null || x.Code != "");
            }

            // IsNullOrEmpty is used here, not IsNullOrWhiteSpace, so a whitespace CategoryId is
            // treated as a real id and filtered on.
            if (!string.IsNullOrEmpty(searchProductInput.CategoryId))
            {
                expression = expression.And(x => x.CategoryId == searchProductInput.CategoryId);
            }
            else
            {
                // With no category chosen, only products that have some category are returned.
                expression = expression.And(x => x.CategoryId != null);
            }

            var products = await _productRepository.GetTableWithAllChildrenAsync(expression);

            if (products != null)
            {
                return products.ToObservableCollection(); 
            }

            return new System.Collections.ObjectModel.ObservableCollection<Product>();
        }

        /// <summary>
        /// Works in two stages. It first selects product ids using the same name, code and category
        /// filters as SearchProductAsync, but without the Deleted check. It then returns the stock
        /// balances for those ids, filtered by unit.
        /// </summary>
        public async Task<System.Collections.ObjectModel.ObservableCollection<StockBalance>> SearchStockBalanceAsync(SearchProductInput searchProductInput)
        {
            Expression<Func<StockBalance, bool>> predicate = PredicateBuilder.True<StockBalance>();
            Expression<Func<Product, bool>> expression = PredicateBuilder.True<Product>();

            if (!string.IsNullOrWhiteSpace(searchProductInput.ProductName))
            {
                expression = expression.And(x => x.Name.ToLower().Contains(searchProductInput.ProductName.ToLower()) || x.Code.ToLower().Contains(searchProductInput.ProductName.ToLower()));
            }
            else
            {
                expression = expression.And(x => x.Code != null || x.Code != "");
            }

            if (!string.IsNullOrEmpty(searchProductInput.CategoryId))
            {
                expression = expression.And(x => x.CategoryId == searchProductInput.CategoryId);
            }
            else
            {
                expression = expression.And(x => x.CategoryId != null);
            }

            var products = await _productRepository.GetTableWithAllChildrenAsync(expression);
            // A null product result becomes an empty id list, so the Contains filter below matches
            // no balance and the method returns an empty collection.
            var productIds = products != null ? products.Select(x => x.Id).ToList() : new List<string>();

            if (productIds != null)
            {
                predicate = predicate.And(x => productIds.Contains(x.ProductId));
            }

            if (!string.IsNullOrEmpty(searchProductInput.UnitId))
            {
                predicate = predicate.And(x => x.UnitId == searchProductInput.UnitId);
            }
            else
            {
                // With no unit chosen, balances for every unit of the matched products are
                // returned, as long as UnitId is set.
                predicate = predicate.And(x => x.UnitId != null);
            }

            var stockBalances = await _stockBalanceRepository.GetTableWithAllChildrenAsync(predicate);

            if (stockBalances != null)
            {
                return stockBalances.ToObservableCollection();
            }

            return new System.Collections.ObjectModel.ObservableCollection<StockBalance>();
        }

        public async Task<List<Product>> GetProductWithChildrenAsync(Expression<Func<Product, bool>> expression)
        {
            return await _productRepository.GetTableWithAllChildrenAsync(expression);
        }

        public async Task<string> InsertProductAsync(Product product)
        {
            return await _productRepository.AddAsync(product);
        }

        public async Task ImportProductAsync(IEnumerable<Product> products)
        {
            await _productRepository.AddRangeAsync(products);
        }

        public async Task UpdateProductAsync(Product product)
        {
            await _productRepository.UpdateAsync(product);
        }

        /// <summary>
        /// Soft delete: the row stays and only the flag and UpdatedDate change. An unknown id does
        /// nothing.
        /// </summary>
        public async Task DeleteProductAsync(string productId)
        {
            var product = await _productRepository.FindAsync(x => x.Id == productId);

            if (product != null)
            {
                product.Deleted = (int)Deleted.Yes;
                product.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());

                await _productRepository.UpdateAsync(product);
            }
        }

        public async Task<Product> GetSimpleProductAsync(Expression<Func<Product, bool>> expression)
        {
            return await _productRepository.FindAsync(expression);
        }

        /// <summary>
        /// Looks in purchase order details and order details, not in stock balances. Returns true
        /// as soon as either holds a row with this product id.
        /// </summary>
        public async Task<bool> IsProductExistInStockBalance(string productId)
        {
            var purchaseOrderDetail = await _purchaseOrderDetailRepository.FindAsync(x => x.ProductId == productId);
            var orderDetail = await _orderDetailRepository.FindAsync(x => x.ProductId == productId);

            if (purchaseOrderDetail != null || orderDetail != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Has no Deleted filter, so a soft-deleted product still counts as using the category.
        /// </summary>
        public async Task<bool> IsCategoryContainsProduct(string categoryId)
        {
            var product = await _productRepository.FindAsync(x => x.CategoryId == categoryId);

            if (product != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like the category check, this also counts soft-deleted products.
        /// </summary>
        public async Task<bool> IsUnitContainsProduct(string unitId)
        {
            var product = await _productRepository.FindAsync(x => x.UnitId == unitId);

            if (product != null)
            {
                return true;
            }

            return false;
        }

        public async Task<bool> IsSupplierExistsInPurchaseOrder(string supplierId)
        {
            var purchaseOrder = await _purchaseOrderRepository.FindAsync(x => x.SupplierId == supplierId);

            if (purchaseOrder != null)
            {
                return true;
            }

            return false;
        }

        public async Task<bool> IsCustomerExistsInOrder(string customerId)
        {
            var order = await _orderRepository.FindAsync(x => x.CustomerId == customerId);

            if (order != null)
            {
                return true;
            }

            return false;
        }

        public async Task<List<StockBalance>> GetAllStockBalanceAsync(Expression<Func<StockBalance, bool>> expression)
        {
            return await _stockBalanceRepository.GetTableWithAllChildrenAsync(expression);
        }

        /// <summary>
        /// Applies each item to the balance keyed by product and unit. Any UpdateType other than
        /// Increase subtracts, and nothing stops the quantity going negative. Example: balance 10, item
        /// Descrease 3 gives 7.
        /// </summary>
        public async Task UpdateStockBalanceAsync(List<StockBalanceItem> stockBalanceItems)
        {
            foreach (var item in stockBalanceItems)
            {
                // Each item is matched on both ProductId and UnitId, so the same product in two
                // units keeps two separate balances.
                Expression<Func<StockBalance, bool>> predicate = x => x.ProductId == item.ProductId && x.UnitId == item.UnitId;
                var stockBalance = await _stockBalanceRepository.FindAsync(predicate);

                if (stockBalance != null)
                {
                    if (item.UpdateType == DataModel.Enums.UpdateType.Increase)
                    {
                        stockBalance.Quantity = stockBalance.Quantity + item.Quantity;
                    }
                    else
                    {
                        // Covers Decrease and any other non-Increase value alike.
                        stockBalance.Quantity = stockBalance.Quantity - item.Quantity;
                    }

                    await _stockBalanceRepository.UpdateAsync(stockBalance);
                }
                else
                {
                    // With no existing balance, a new row takes the item's Id and a signed
                    // quantity: Increase 5 stores 5, Decrease 3 stores -3.
                    var stock = new StockBalance
                    {
                        Id = item.Id,
                        ProductId = item.ProductId,
                        UnitId = item.UnitId,
                        Quantity = item.UpdateType == DataModel.Enums.UpdateType.Increase ? item.Quantity : -item.Quantity,
                    };

                    await _stockBalanceRepository.AddAsync(stock);
                }
            }

        }

        /// <summary>
        /// Insert-or-update keyed on product and unit. When a row exists, the caller's object, not
        /// the row that was found, is passed to UpdateAsync. Its Quantity replaces the stored one
        /// rather than being added to it.
        /// </summary>
        public async Task UpdateStockBalance(StockBalance stockBalance)
        {
            var stock = await _stockBalanceRepository.FindAsync(x => x.ProductId == stockBalance.ProductId && x.UnitId == stockBalance.UnitId);
            if (stock != null)
            {
                await _stockBalanceRepository.UpdateAsync(stockBalance);
            }
            else
            {
                await _stockBalanceRepository.AddAsync(stockBalance);
            }
        }

        /// <summary>
        /// Does nothing when no balance exists for the pair.
        /// </summary>
        public async Task DeleteStockBalanceAsync(string productId, string unitId)
        {
            var stock = await _stockBalanceRepository.FindAsync(x => x.ProductId == productId && x.UnitId == unitId);

            if (stock != null)
            {
                await _stockBalanceRepository.RemoveAsync(stock);
            }
        }

        public async Task<StockBalance> GetStockBalanceByProduct(string productId, string unitId)
        {
            return await _stockBalanceRepository.FindAsync(x => x.ProductId == productId && x.UnitId == unitId);
        }

        /// <summary>
        /// Clears stock balances, orders and purchase orders with their details, but keeps
        /// products, categories, units, suppliers, customers and settings. Each detail table is
        /// emptied before its header table.
        /// </summary>
        public async Task DeleteAllHistoryTransaction()
        {
            await _stockBalanceRepository.ExecuteScriptsAsync("DELETE FROM STOCKBALANCE");
            await _purchaseOrderDetailRepository.ExecuteScriptsAsync("DELETE FROM PURCHASEORDERDETAIL");
            await _purchaseOrderRepository.ExecuteScriptsAsync("DELETE FROM PURCHASEORDER");
            await _orderDetailRepository.ExecuteScriptsAsync("DELETE FROM ORDERDETAIL");
            // ORDER is bracketed because it is an SQL keyword and would not parse as a bare table
            // name.
            await _orderRepository.ExecuteScriptsAsync("DELETE FROM [ORDER]");
        }

        /// <summary>
        /// Empties every transaction table first, then the master tables whose ids those
        /// transactions hold. With the default true, the SETTING table is left alone.
        /// </summary>
        public async Task DeleteAllData(bool keepSettings = true)
        {
            await _stockBalanceRepository.ExecuteScriptsAsync("DELETE FROM STOCKBALANCE");
            await _purchaseOrderDetailRepository.ExecuteScriptsAsync("DELETE FROM PURCHASEORDERDETAIL");
            await _purchaseOrderRepository.ExecuteScriptsAsync("DELETE FROM PURCHASEORDER");
            await _orderDetailRepository.ExecuteScriptsAsync("DELETE FROM ORDERDETAIL");
            await _orderRepository.ExecuteScriptsAsync("DELETE FROM [ORDER]");
            await _productRepository.ExecuteScriptsAsync("DELETE FROM PRODUCT");
            await _categoryRepository.ExecuteScriptsAsync("DELETE FROM CATEGORY");
            await _unitRepository.ExecuteScriptsAsync("DELETE FROM UNIT");
            await _supplierRepository.ExecuteScriptsAsync("DELETE FROM SUPPLIER");
            await _customerRepository.ExecuteScriptsAsync("DELETE FROM CUSTOMER");

            // Keep settings 
            if (!keepSettings)
            {
                await _settingRepository.ExecuteScriptsAsync("DELETE FROM SETTING");
            }

            // VACUUM runs last, after all deletes, to rebuild the database file and reclaim the
            // space they freed.
            await _productRepository.ExecuteScriptsAsync("VACUUM;");
        }
    }
}
