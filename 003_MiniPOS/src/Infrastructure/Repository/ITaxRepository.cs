using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Tax repository offering only the generic table operations.
    /// </summary>
    public interface ITaxRepository : IGenericRepository<Tax>
    {
    }
}
