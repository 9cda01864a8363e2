using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Customer repository offering only the generic table operations.
    /// </summary>
    public interface ICustomerRepository : IGenericRepository<Customer>
    {
    }
}
