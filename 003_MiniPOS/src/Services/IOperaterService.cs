/*
 * Declares asynchronous Operater operations: reads filtered by a predicate, insert returning a
 * string, update, delete, and a bulk import returning an int.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IOperaterService
    {
        /// <summary>
        /// The expression is required, and the interface has no overload that fetches without a
        /// filter.
        /// </summary>
        Task<ObservableCollection<Operater>> GetAllOperaterAsync(Expression<Func<Operater, bool>> expression);
        Task<string> InsertOperaterAsync(Operater operater);
        Task UpdateOperaterAsync(Operater operater);
        Task DeleteOperaterAsync(Operater operater);
        Task<int> ImportOperaterAsync(IEnumerable<Operater> operaters);
    }
}
