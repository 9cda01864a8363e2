/*
 * Thin async pass-through from the settings service interface to the setting repository. It reads
 * one setting row by predicate, reads all rows, inserts and updates, with no caching or extra
 * checks.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Service over the setting rows; each row holds one group of settings as JSON.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private readonly ISettingRepository _settingRepository;

        public SettingsService(ISettingRepository settingRepository)
        {
            _settingRepository = settingRepository;
        }

        public async Task<Setting> GetSettingAsync(Expression<Func<Setting, bool>> expression)
        {
            return await _settingRepository.FindAsync(expression);
        }

        public async Task<IEnumerable<Setting>> GetAllSettingsAsync()
        {
            // The always-true predicate makes the repository's filtered query return every row.
            return await _settingRepository.GetAsync(x => true);
        }

        public async Task<bool> InsertSettingAsync(Setting setting)
        {
            // Success is judged only by AddAsync giving back a non-null result.
            return await _settingRepository.AddAsync(setting) != null;
        }

        public async Task UpdateSettingAsync(Setting setting)
        {
            await _settingRepository.UpdateAsync(setting);
        }
    }
}
