using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// PurchaseOrderDetail repository offering only the generic table operations.
    /// </summary>
    public interface IPurchaseOrderDetailRepository : IGenericRepository<PurchaseOrderDetail>
    {
    }
}
