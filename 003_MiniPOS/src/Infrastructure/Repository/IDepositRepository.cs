using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Deposit repository offering only the generic table operations.
    /// </summary>
    public interface IDepositRepository : IGenericRepository<Deposit>
    {
    }
}
