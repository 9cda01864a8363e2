/*
 * Setting table repository; every operation comes from GenericSqliteRepository over the shared
 * DbContext.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class SettingRepository : GenericSqliteRepository<Setting>, ISettingRepository
    {
        public SettingRepository(DbContext context) : base(context)
        {
        }
    }
}
