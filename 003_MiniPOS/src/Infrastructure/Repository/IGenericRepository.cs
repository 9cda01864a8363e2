using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Table operations every repository offers; queries take an expression predicate over T.
    /// </summary>
    public interface IGenericRepository<T> where T : class, new()
    {
        Task<List<T>> GetAsync(Expression<Func<T, bool>> predicate);
        Task<T> FindAsync(Expression<Func<T, bool>> predicate);
        /// <summary>
        /// Returns the Id of the stored row.
        /// </summary>
        Task<string> AddAsync(T entity);
        Task<int> AddRangeAsync(IEnumerable<T> entities);
        Task UpdateAsync(T entity);
        Task RemoveAsync(T entity);
        Task<int> CountAsync(Expression<Func<T, bool>> predicate);
        Task<List<T>> GetTableWithAllChildrenAsync(Expression<Func<T, bool>> predicate);
        Task InsertWithChildrenAsync(T entity);
        Task UpdateWithChildrenAsync(T entity);
        Task ExecuteScriptsAsync(string sql);
        /// <summary>
        /// The matching row with the highest key, or null when none matches.
        /// </summary>
        Task<T> GetMax<TKey>(Expression<Func<T, bool>> predicate, Expression<Func<T, TKey>> key);
    }
}
