/*
 * Declares two user profile lookups, one async returning a long.
 */
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IUserProfileService
    {
        System.Threading.Tasks.Task<long> GetById();
        void GetAllRecords();
    }
}
