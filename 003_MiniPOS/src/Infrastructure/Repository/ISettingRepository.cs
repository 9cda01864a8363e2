using MiniPOS.Entity;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// Setting repository offering only the generic table operations.
    /// </summary>
    public interface ISettingRepository : IGenericRepository<Setting>
    {
    }
}
