using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Product repository offering only the generic table operations.
    /// </summary>
    public interface IProductRepository : IGenericRepository<Product>
    {
    }
}
