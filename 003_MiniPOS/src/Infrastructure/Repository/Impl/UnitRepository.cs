/*
 * Unit table repository; every operation comes from GenericSqliteRepository over the shared
 * DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class UnitRepository : GenericSqliteRepository<Unit>, IUnitRepository
    {
        public UnitRepository(DbContext context) : base(context)
        {
        }
    }
}
