/*
 * Keeps the fiscal signing certificate as a single JSON-serialized Setting row of type
 * CertificateSetting, read and written through ISettingsService. Reads go through LoadSettings,
 * which deserializes the stored row. When there is no usable row and the session is a demo, it
 * stores and returns the built-in demo certificate from FiskalKonstante instead. Save looks the
 * row up again and updates it when found, otherwise it inserts a new one with a generated key. The
 * list-shaped methods wrap this single certificate.
 */
using DataModel.Enums;
using Fiskalizacija;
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
    public class CertificateRepository : ICertificateRepository
    {
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// _isSettingExists and _settingId carry the row found by the latest load or save, and tell
        /// Save whether to update that row or insert a new one.
        /// </summary>
        private bool _isSettingExists;
        private string _settingId;
        private JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

        public CertificateRepository() : this(new Services.Impl.SettingsService(new Impl.SettingRepository(new DbContext())))
        {
        }

        public CertificateRepository(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public async Task<Sertifikat> Add(Sertifikat sertifikat)
        {
            await Save(sertifikat);
            return sertifikat;
        }
        private async Task<Sertifikat> LoadSettings()
        {
            var exists = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.CertificateSetting);
            if (exists != null)
            {
                _isSettingExists = true;
                _settingId = exists.Id ?? Generator.GenerateKey();
                // Deserialized with default serializer settings, the same way Save serializes
                // Data.
                var result = JsonSerializer.Deserialize<Sertifikat>(exists.Data);
                if (result != null)
                {
                    return result;
                }
            }
            // Reached when no row exists or when its Data deserializes to null.
            _isSettingExists = false;

            if (GlobalSettings.Sesija != null)
            {
                // Demo mode comes from the session flag or a tenant named DEMO in any letter case;
                // without a session nothing is created and null is returned.
                if (GlobalSettings.Sesija.Demo || GlobalSettings.Sesija?.Tenant?.Name.ToUpper() == "DEMO")
                {
                    var demo = new Sertifikat()
                    {
                        Pib = FiskalKonstante.Pib,
                        Base64 = FiskalKonstante.CertificateBase64,
                        Password = FiskalKonstante.CertificatePassword,
                        Stamp = true,
                    };
                    // Persisting the demo certificate lets later loads find the row instead of
                    // building it again.
                    await Save(demo);
                    _isSettingExists = true;
                    return demo;
                }
            }
            return null;
        }

        public async Task<List<Sertifikat>> GetCertifikates()
        {
            var cer = await LoadSettings();
            if (cer != null)
                return new List<Sertifikat>() { cer };
            else
                return new List<Sertifikat>();
        }

        public void SaveCertificates(List<Sertifikat> sertifikats)
        {
            // Returns before the write completes, and only the first certificate in the list is
            // stored.
            Task.Run(async () =>
            {
                await Save(sertifikats.FirstOrDefault());
            });
        }

        async Task Save(Sertifikat sertifikat)
        {

            // Reading the row again here lets Save choose between update and insert even when
            // LoadSettings has not run on this instance.
            var exists = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.CertificateSetting);
            if (exists != null)
            {
                _settingId = exists.Id;
                _isSettingExists = true;
            }

            var setting = new Setting
            {
                Id = Generator.GenerateKey(),
                SettingType = (int)SettingType.CertificateSetting,
                Data = JsonSerializer.Serialize<Sertifikat>(sertifikat)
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

        public async Task<Sertifikat> GetSertifikat(string pib, bool stamp)
        {
            var list = await GetCertifikates();
            // Matches on PIB alone among the zero or one stored certificates.
            return list.FirstOrDefault(x => x.Pib == pib);
        }
    }
}
