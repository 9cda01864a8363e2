/*
 * Stores the fiscalization settings as one JSON-serialized Setting row of type
 * FiscalizationSetting via ISettingsService, and exposes it as a list of zero or one
 * FiscalSettings. Reads go through LoadSettings, which also records whether the row exists and
 * what its id is. Save relies on that state to update the row instead of inserting a second one,
 * so a load has to come before each save, as Add and RemoveTcr do. Writes are queued on the thread
 * pool and not awaited.
 */
using DataModel.Enums;
using Fiskalizacija.Data;
using Fiskalizacija.Models;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Services;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.FiscalImpl
{
    public class FiscalSettingsRepository : IFiscalSettingsRepository
    {

        private bool _isSettingExists;
        private string _settingId;

        private readonly ISettingsService _settingsService;

        private JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

        public FiscalSettingsRepository() : this(new Services.Impl.SettingsService(new Impl.SettingRepository(new DbContext())))
        {
        }

        public FiscalSettingsRepository(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        /// <summary>
        /// Replaces whatever is stored with this one setting; it returns before the background save
        /// has finished.
        /// </summary>
        public async Task<FiscalSettings> Add(FiscalSettings setting)
        {
            var settings = await GetSettings();
            settings.Clear();
            settings.Add(setting);
            SaveSetting(settings);
            return setting;

        }

        private async Task<FiscalSettings> LoadSettings()
        {
            var exists = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.FiscalizationSetting);
            if (exists != null)
            {
                _isSettingExists = true;
                _settingId = exists.Id ?? Generator.GenerateKey();
                var result = JsonSerializer.Deserialize<FiscalSettings>(exists.Data);
                if (result != null)
                {
                    return result;
                }
            }
            // A row whose Data deserializes to null still counts as existing, so the next Save
            // updates it rather than inserting a new row.
            _isSettingExists = exists != null;
            return null;
        }
        public async Task<List<FiscalSettings>> GetSettings()
        {
            var list = new List<FiscalSettings>();
            var fs = await LoadSettings();
            if (fs != null)
                list.Add(fs);
            return list;
        }

        public void SaveSetting(List<FiscalSettings> settings)
        {
            Task.Run(async () =>
            {
                await Save(settings.FirstOrDefault());
            });
        }
        private async Task Save(FiscalSettings fiscalSettings)
        {

            var setting = new Setting
            {
                Id = Generator.GenerateKey(),
                SettingType = (int)SettingType.FiscalizationSetting,
                Data = JsonSerializer.Serialize<FiscalSettings>(fiscalSettings)
            };

            if (_isSettingExists)
            {
                setting.Id = _settingId;
                await _settingsService.UpdateSettingAsync(setting);
            }
            else
            {
                await _settingsService.InsertSettingAsync(setting);
            }
        }

        /// <summary>
        /// Filters by exact PIB, so a null pib matches only settings whose Pib is null.
        /// </summary>
        public async Task<List<FiscalSettings>> GetByPib(string pib)
        {
            return (await GetSettings()).Where(x => x.Pib == pib).ToList();
        }

        public async Task RemoveTcr(string tcr)
        {
            var settings = await GetSettings();
            var tcrSetting = settings.FirstOrDefault(x => x.TcrCode == tcr);
            if (tcrSetting != null)
            {
                settings.Remove(tcrSetting);
                SaveSetting(settings);
            }
        }

        /// <summary>
        /// A call to GetSettings() with no argument binds to the parameterless overload, because C#
        /// prefers a candidate that needs no default argument. Only an explicit pib, including
        /// null, lands here.
        /// </summary>
        public async Task<List<FiscalSettings>> GetSettings(string pib = null)
        {
            return await GetByPib(pib);
        }

        public async Task<FiscalSettings> GetByTcr(string pib, string tcr)
        {
            // Narrows to the PIB first, then takes the first setting with the TCR code, or null
            // when none has it.
            var settings = await GetSettings(pib);
            return settings.FirstOrDefault(x => x.TcrCode == tcr);
        }

        public Task RemoveTcr(string pib, string tcr)
        {
            throw new System.NotImplementedException();
        }
    }
}
