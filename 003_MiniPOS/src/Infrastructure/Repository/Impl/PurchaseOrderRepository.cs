/*
 * Purchase order table repository; every operation comes from GenericSqliteRepository over the
 * shared DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class PurchaseOrderRepository : GenericSqliteRepository<PurchaseOrder>, IPurchaseOrderRepository
    {
        public PurchaseOrderRepository(DbContext context) : base(context)
        {
        }
    }
}
