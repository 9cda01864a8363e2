/*
 * Gives each entity type the same table operations over one shared DbContext. Filters, counts and
 * max lookups build Set<T>() queries on the async connection. Inserts, updates and deletes call
 * the async connection directly. The operations with children go through SQLiteNetExtensions and
 * follow the entity's relationship attributes. AddAsync reads the stored key back through the sync
 * connection's table mapping.
 */
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Base
{
    /// <summary>
    /// Table operations over one entity type of the local database; rows are matched by their
    /// primary key.
    /// </summary>
    public class GenericSqliteRepository<T> : IGenericRepository<T> where T : class, new()
    {
        protected DbContext _context;

        public GenericSqliteRepository(DbContext context)
        {
            _context = context;
        }

        public Task<List<T>> GetAsync(Expression<Func<T, bool>> predicate)
        {
            return _context.Set<T>().Where(predicate).ToListAsync();
        }

        public Task<T> FindAsync(Expression<Func<T, bool>> predicate)
        {
            return _context.Set<T>().Where(predicate).FirstOrDefaultAsync();
        }

        public async Task<string> AddAsync(T entity)
        {
            await _context.Database.InsertAsync(entity);
            // The key is read after InsertAsync completes, so it includes any key the insert
            // assigned. The result is null when T has no primary key or the key value is null.
            return _context.connection.GetMapping<T>().PK?.GetValue(entity)?.ToString();
        }

        public Task<int> AddRangeAsync(IEnumerable<T> entities)
        {
            return _context.Database.InsertAllAsync(entities);
        }

        public Task UpdateAsync(T entity)
        {
            return _context.Database.UpdateAsync(entity);
        }

        public Task RemoveAsync(T entity)
        {
            return _context.Database.DeleteAsync(entity);
        }

        public Task<int> CountAsync(Expression<Func<T, bool>> predicate)
        {
            return _context.Set<T>().Where(predicate).CountAsync();
        }

        public Task<List<T>> GetTableWithAllChildrenAsync(Expression<Func<T, bool>> predicate)
        {
            // With recursive: true, children of children are loaded as well, not just the direct
            // relations.
            return _context.Database.GetAllWithChildrenAsync(predicate, recursive: true);
        }

        public Task InsertWithChildrenAsync(T entity)
        {
            return _context.Database.InsertWithChildrenAsync(entity);
        }

        public Task UpdateWithChildrenAsync(T entity)
        {
            return _context.Database.UpdateWithChildrenAsync(entity);
        }

        public Task ExecuteScriptsAsync(string sql)
        {
            return _context.Database.ExecuteAsync(sql);
        }

        public Task<T> GetMax<TKey>(Expression<Func<T, bool>> predicate, Expression<Func<T, TKey>> key)
        {
            // The query sorts descending by key and takes the first row, so it returns the highest
            // key. If no row matches the predicate, FirstOrDefaultAsync gives null.
            return _context.Set<T>().Where(predicate).OrderByDescending(key).FirstOrDefaultAsync();
        }
    }
}
