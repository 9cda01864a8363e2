using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// OrderPayment repository offering only the generic table operations.
    /// </summary>
    public interface IOrderPaymentRepository : IGenericRepository<OrderPayment>
    {
    }
}
