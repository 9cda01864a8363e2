/*
 * Declares reading one Setting by predicate or all settings, inserting a setting with a bool
 * result, and updating a setting.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface ISettingsService
    {
        Task<Setting> GetSettingAsync(Expression<Func<Setting, bool>> expression);
        Task<IEnumerable<Setting>> GetAllSettingsAsync();
        Task<bool> InsertSettingAsync(Setting setting);
        Task UpdateSettingAsync(Setting setting);
    }
}
