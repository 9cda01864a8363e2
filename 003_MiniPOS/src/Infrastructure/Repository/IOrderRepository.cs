using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Order repository offering only the generic table operations.
    /// </summary>
    public interface IOrderRepository : IGenericRepository<Order>
    {
    }
}
