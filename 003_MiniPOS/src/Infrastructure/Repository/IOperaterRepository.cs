using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Operater repository offering only the generic table operations.
    /// </summary>
    public interface IOperaterRepository : IGenericRepository<Operater>
    {
    }
}
