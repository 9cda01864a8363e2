using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// PurchaseOrder repository offering only the generic table operations.
    /// </summary>
    public interface IPurchaseOrderRepository : IGenericRepository<PurchaseOrder>
    {
    }
}
