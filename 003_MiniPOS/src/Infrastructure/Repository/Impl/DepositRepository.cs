using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class DepositRepository : GenericSqliteRepository<Deposit>, IDepositRepository
    {
        /// <summary>
        /// The constructor returns before the table exists: CreateTable is async void, so a query
        /// issued right after construction can run against a missing table.
        /// </summary>
        public DepositRepository(DbContext context) : base(context)
        {
            CreateTable();
        }

        async void CreateTable()
        {
            await _context.Database.CreateTableAsync<Entity.Deposit>()
                .ConfigureAwait(false);
        }
    }
}
