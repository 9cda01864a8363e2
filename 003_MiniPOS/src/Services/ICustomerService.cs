/*
 * Declares asynchronous customer operations: list and single lookups by predicate, a next-code
 * query, insert, update, delete, and a bulk import returning an int.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface ICustomerService
    {
        /// <summary>
        /// ObservableCollection raises change notifications, so a view bound to the result can
        /// update when items are added or removed.
        /// </summary>
        Task<ObservableCollection<Customer>> GetAllCustomerAsync(Expression<Func<Customer, bool>> expression);
        Task<Customer> GetCustomerAsync(Expression<Func<Customer, bool>> expression);
        Task<string> GetNextCustomerCodeAsync();
        Task InsertCustomerAsync(Customer customer);
        Task UpdateCustomerAsync(Customer customer);
        Task DeleteCustomerAsync(Customer customer);
        Task<int> ImportCustomerAsync(IEnumerable<Customer> customers);
    }
}
