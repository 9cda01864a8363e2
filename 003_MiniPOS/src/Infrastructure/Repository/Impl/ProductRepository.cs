/*
 * Product table repository; every operation comes from GenericSqliteRepository over the shared
 * DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class ProductRepository : GenericSqliteRepository<Product>, IProductRepository
    {
        public ProductRepository(DbContext context) : base(context)
        {
        }
    }
}
