using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Unit repository offering only the generic table operations.
    /// </summary>
    public interface IUnitRepository : IGenericRepository<Unit>
    {
    }
}
