using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Category repository offering only the generic table operations.
    /// </summary>
    public interface ICategoryRepository : IGenericRepository<Category>
    {
    }
}
