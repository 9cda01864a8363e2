/*
 * Wraps the supplier repository for view models. List queries become an observable collection,
 * while single finds, inserts, updates and bulk imports go straight through. Deleting only flags
 * the row and stamps its update time before updating it.
 */
using MiniPOS.Entity;
using MiniPOS.Extensions;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Service over the supplier repository. Like the customer list, an empty result is returned as
    /// null; deletes mark the row instead of removing it.
    /// </summary>
    public class SupplierService : ISupplierService
    {
        private readonly ISupplierRepository _supplierRepository;

        public SupplierService(ISupplierRepository supplierRepository)
        {
            _supplierRepository = supplierRepository;
        }

        public async Task<ObservableCollection<Supplier>> GetAllSupplierAsync(Expression<Func<Supplier, bool>> expression)
        {
            var collection = await _supplierRepository.GetAsync(expression);
            // A null result and an empty result both come back as null, so callers must test for
            // null rather than for an empty collection.
            if (collection != null && collection.Any())
                return collection.ToObservableCollection();
            return null;
        }

        public async Task<Supplier> GetSupplierAsync(Expression<Func<Supplier, bool>> expression)
        {
            return await _supplierRepository.FindAsync(expression);
        }

        public async Task InsertSupplierAsync(Supplier supplier)
        {
            await _supplierRepository.AddAsync(supplier);
        }

        public async Task UpdateSupplierAsync(Supplier supplier)
        {
            await _supplierRepository.UpdateAsync(supplier);
        }

        public async Task DeleteSupplierAsync(Supplier supplier)
        {
            // The row stays in storage, so queries that should hide it must filter on Deleted.
            supplier.Deleted = (int)Deleted.Yes;
            // The update stamp is the current UTC time converted to local time, passed through
            // DateTimeHelpers.GetDate.
            supplier.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());
            await _supplierRepository.UpdateAsync(supplier);
        }

        public async Task<int> ImportSupplierAsync(IEnumerable<Supplier> suppliers)
        {
            return await _supplierRepository.AddRangeAsync(suppliers);
        }
    }
}
