/*
 * Supplies IUnitConverterRepository for UnitConverter records by binding the generic repository
 * base to that type and passing it the given DbContext, with no members of its own.
 */
namespace MiniPOS.Infrastructure.Repository.Impl
{
    using DataModel;
    using MiniPOS.Infrastructure.Repository.Base;

    public class UnitConverterRepository : GenericSqliteRepository<UnitConverter>, IUnitConverterRepository
    {
        public UnitConverterRepository(DbContext context) : base(context)
        {
        }
    }
}
