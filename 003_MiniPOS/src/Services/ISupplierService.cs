/*
 * Declares asynchronous supplier operations: list or single reads by predicate, insert, update,
 * delete, and a bulk import returning an int.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface ISupplierService
    {
        Task<ObservableCollection<Supplier>> GetAllSupplierAsync(Expression<Func<Supplier, bool>> expression);
        /// <summary>
        /// Returns a single Supplier for the predicate, where GetAllSupplierAsync returns a
        /// collection.
        /// </summary>
        Task<Supplier> GetSupplierAsync(Expression<Func<Supplier, bool>> expression);
        Task InsertSupplierAsync(Supplier supplier);
        Task UpdateSupplierAsync(Supplier supplier);
        Task DeleteSupplierAsync(Supplier supplier);
        Task<int> ImportSupplierAsync(IEnumerable<Supplier> suppliers);
    }
}
