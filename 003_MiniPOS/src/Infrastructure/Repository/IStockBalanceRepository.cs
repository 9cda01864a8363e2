using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// StockBalance repository offering only the generic table operations.
    /// </summary>
    public interface IStockBalanceRepository : IGenericRepository<StockBalance>
    {
    }
}
