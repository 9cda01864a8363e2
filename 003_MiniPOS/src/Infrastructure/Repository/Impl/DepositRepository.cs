using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class DepositRepository : GenericSqliteRepository<Deposit>, IDepositRepository
    {
        /// <summary>
        /// DbContext has created the table already; CreateTable repeats it without waiting.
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
