/*
 * Extends any ISettingsService with a save that serializes the given object to JSON with Json.NET
 * and stores it under the integer value of a SettingType, reading first to choose between updating
 * and inserting.
 */
using System.Threading.Tasks;
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using Newtonsoft.Json;

namespace MiniPOS.Services
{
    public static class SettingsServiceExtensions
    {
        /// <summary>
        /// One row a setting type holds the data as JSON: it is updated when it exists, else inserted.
        /// </summary>
        public static async Task SaveSettingAsync(this ISettingsService settingsService, SettingType settingType, object data)
        {
            // The enum is cast to int here as on insert, so the lookup matches rows this method
            // wrote.
            var setting = await settingsService.GetSettingAsync(x => x.SettingType == (int)settingType);
            if (setting != null)
            {
                // Only Data changes, so the row keeps its Id and SettingType.
                setting.Data = JsonConvert.SerializeObject(data);
                await settingsService.UpdateSettingAsync(setting);
            }
            else
            {
                await settingsService.InsertSettingAsync(new Setting
                {
                    Id = Generator.GenerateKey(),
                    SettingType = (int)settingType,
                    Data = JsonConvert.SerializeObject(data)
                });
            }
        }
    }
}
