/*
 * Purchase order line table repository; every operation comes from GenericSqliteRepository over
 * the shared DbContext context.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class PurchaseOrderDetailRepository : GenericSqliteRepository<PurchaseOrderDetail>, IPurchaseOrderDetailRepository
    {
        public PurchaseOrderDetailRepository(DbContext context) : base(context)
        {
        }
    }
}
