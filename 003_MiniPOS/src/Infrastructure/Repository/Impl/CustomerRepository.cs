/*
 * Customer table repository; every operation comes from GenericSqliteRepository over the shared
 * DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class CustomerRepository : GenericSqliteRepository<Customer>, ICustomerRepository
    {
        public CustomerRepository(DbContext context) : base(context)
        {
        }
    }
}
