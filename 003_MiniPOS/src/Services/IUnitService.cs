/*
 * Declares asynchronous unit operations: reads filtered by a predicate into an observable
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
    public interface IUnitService
    {
        Task<ObservableCollection<Unit>> GetAllUnitAsync(Expression<Func<Unit, bool>> expression);
        Task<string> InsertUnitAsync(Unit unit);
        Task UpdateUnitAsync(Unit unit);
        Task DeleteUnitAsync(Unit unit);
        Task<int> ImportUnitAsync(IEnumerable<Unit> units);
    }
}
