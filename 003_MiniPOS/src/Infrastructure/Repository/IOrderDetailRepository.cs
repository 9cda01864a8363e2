using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// OrderDetail repository offering only the generic table operations.
    /// </summary>
    public interface IOrderDetailRepository : IGenericRepository<OrderDetail>
    {
    }
}
