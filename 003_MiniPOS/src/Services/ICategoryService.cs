/*
 * Declares asynchronous category operations: reads filtered by a predicate into an observable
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
    public interface ICategoryService
    {
        /// <summary>
        /// The filter is an expression tree rather than a delegate, so an implementation can
        /// translate it into a query instead of running it in memory.
        /// </summary>
        Task<ObservableCollection<Category>> GetAllCategoryAsync(Expression<Func<Category, bool>> expression);
        Task<string> InsertCategoryAsync(Category category);
        Task<int> ImportCategoryAsync(IEnumerable<Category> categories);
        Task UpdateCategoryAsync(Category category);
        Task DeleteCategoryAsync(Category category);
    }
}
