using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Supplier repository offering only the generic table operations.
    /// </summary>
    public interface ISupplierRepository : IGenericRepository<Supplier>
    {
    }
}
