/*
 * Supplier table repository; every operation comes from GenericSqliteRepository over the shared
 * DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class SupplierRepository : GenericSqliteRepository<Supplier>, ISupplierRepository
    {
        public SupplierRepository(DbContext context) : base(context)
        {
        }
    }
}
