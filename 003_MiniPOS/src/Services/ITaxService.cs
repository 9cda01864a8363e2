/*
 * Declares asynchronous tax operations: reads filtered by a predicate into an observable
 * collection, insert returning a string, update, delete, and a bulk import returning an int.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface ITaxService
    {
        Task<ObservableCollection<Tax>> GetAllTaxAsync(Expression<Func<Tax, bool>> expression);
        Task<string> InsertTaxAsync(Tax tax);
        Task UpdateTaxAsync(Tax tax);
        Task DeleteTaxAsync(Tax tax);
        Task<int> ImportTaxAsync(IEnumerable<Tax> taxes);
    }
}
