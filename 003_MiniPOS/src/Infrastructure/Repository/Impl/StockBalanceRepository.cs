/*
 * Stock balance table repository; every operation comes from GenericSqliteRepository over the
 * shared DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class StockBalanceRepository : GenericSqliteRepository<StockBalance>, IStockBalanceRepository
    {
        public StockBalanceRepository(DbContext context) : base(context)
        {
        }
    }
}
