/*
 * Implements the profile lookups over an injected repository, querying by a fixed user name.
 */
using MiniPOS.Infrastructure.Repository;

namespace MiniPOS.Services.Impl
{
    public class UserProfileService : IUserProfileService
    {
        private readonly IUserProfileRepository _userProfileRepository;
        public UserProfileService(IUserProfileRepository userProfileRepository)
        {
            _userProfileRepository = userProfileRepository;
        }

        public async System.Threading.Tasks.Task<long> GetById()
        {
            // Awaits the query, ignores its result and always returns 10.
            await _userProfileRepository.GetAsync(x => x.UserName == "user 1");
            return 10;
        }

        public void GetAllRecords()
        {
            // The query is started without await, so this method returns before it finishes.
            _userProfileRepository.GetAsync(x => x.UserName == "user 1");
        }
    }
}
