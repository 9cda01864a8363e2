using DataModel;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// UserProfile repository offering only the generic table operations.
    /// </summary>
    public interface IUserProfileRepository : IGenericRepository<UserProfile>
    {
    }
}
