using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class TaxRepository : GenericSqliteRepository<Tax>, ITaxRepository
    {
        /// <summary>
        /// Table creation is started but not awaited here, since CreateTable is async void; a query
        /// issued at once may precede the table.
        /// </summary>
        public TaxRepository(DbContext context) : base(context)
        {
            CreateTable();
        }

        async void CreateTable()
        {
            await _context.Database.CreateTableAsync<Entity.Tax>()
                .ConfigureAwait(false);
        }
    }
}
