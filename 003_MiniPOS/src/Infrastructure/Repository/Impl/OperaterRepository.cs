using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class OperaterRepository : GenericSqliteRepository<Operater>, IOperaterRepository
    {
        /// <summary>
        /// The constructor does not wait for the table: CreateTable is async void and only starts
        /// CreateTableAsync, so early queries may race it.
        /// </summary>
        public OperaterRepository(DbContext context) : base(context)
        {
            CreateTable();
        }

        async void CreateTable()
        {
            await _context.Database.CreateTableAsync<Entity.Operater>()
                .ConfigureAwait(false);
        }
    }
}
