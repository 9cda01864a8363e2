using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using AutoMapper;
using DataModel;
using DataModel.DTO.Sync;
using DataModel.Enums;
using Fiskalizacija;
using Fiskalizacija.Models;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository.Impl;
using MiniPOS.Services.Impl;
using Newtonsoft.Json;
using PosServers;
using Xamarin.Essentials;
using Xunit;

namespace MiniPOS.Tests.Backend
{
    public partial class BackendTests
    {
        static async Task<(DbContext, SyncDataManager)> Device(AuthenticationService auth, MiniPosService miniPos, StoreSettings store)
        {
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("device").FullName;
            var db = new DbContext();
            var settings = new SettingsService(new SettingRepository(db));
            await settings.InsertSettingAsync(new Setting { Id = Generator.GenerateKey(), SettingType = (int)SettingType.Store, Data = JsonConvert.SerializeObject(store) });
            Preferences.Set(SystemConstant.LastedSyncKey, DateTime.Now.AddYears(-10));
            var mapper = new MapperConfiguration(cfg => cfg.AddProfile(new Automap.AutomapperProfilePos())).CreateMapper();
            return (db, new SyncDataManager(miniPos, db, settings, auth, mapper));
        }

        [Fact]
        public async Task Log_in_register_the_device_and_sync_its_data()
        {
            var auth = await SignIn("demo", "02400529", true, Servers.SeedDemoUser, Servers.SeedDemoPassword);
            Assert.Equal("Demo", GlobalSettings.Sesija.Tenant.Name);
            var miniPos = new MiniPosService(new RequestService(), new Dialogs());

            var registered = await miniPos.RegistrujTcr(new RegisterTcrInput
            {
                Pib = "02400529", BusinessUnitCode = "wq129pk864", InternalCode = "K02", Description = "KasaK02", DepositDefault = 20, Demo = true,
                SoftwareCode = FiskalKonstante.SoftwareCodeDemo, SoftwareMaintCode = "wy085lo675", SoftwarePrCode = "fr484gm278",
            });
            Assert.Matches("^[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}$", registered.TcrCode);
            Assert.Contains(await miniPos.GetAllStoreSettings("02400529"), x => x.TcrCode == registered.TcrCode && x.InternalCode == "K02");
            var config = await miniPos.GetTcrSetting("02400529", registered.TcrCode);
            Assert.NotEmpty(config.Operaters);
            using (var cert = new X509Certificate2(Convert.FromBase64String(config.Certificate.Base64), config.Certificate.Password))
                Assert.True(cert.HasPrivateKey);

            var (db, sync) = await Device(auth, miniPos, new StoreSettings { TaxNumber = "02400529", BusinessUnitCode = "wq129pk864", TcrCode = registered.TcrCode, Demo = true });
            await sync.MakeSynchronize();

            Assert.Equal(4, await db.Set<Product>().CountAsync());
            Assert.Equal(3, await db.Set<Tax>().CountAsync());
            Assert.Equal(1, await db.Set<Operater>().CountAsync());
            Assert.True(Preferences.Get(SystemConstant.LastedSyncKey, DateTime.MinValue) > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public async Task A_push_deletes_the_removed_ids_on_both_sides()
        {
            var auth = await SignIn(Servers.SeedTenant, Servers.SeedPib, false, Servers.SeedUser, Servers.SeedPassword);
            var miniPos = new MiniPosService(new RequestService(), new Dialogs());
            var (db, sync) = await Device(auth, miniPos, new StoreSettings { TaxNumber = Servers.SeedPib, BusinessUnitCode = Servers.SeedBusinessUnit });
            await sync.MakeSynchronize();
            var category = await db.Set<Category>().Where(x => x.Name == "Hrana").FirstAsync();

            category.Deleted = 1;
            category.UpdatedDate = DateTimeHelpers.GetDate();
            await db.Database.UpdateAsync(category);
            await Task.Delay(100);
            await sync.MakeSynchronize();

            Assert.Equal(0, await db.Set<Category>().Where(x => x.Id == category.Id).CountAsync());
            var pulled = await miniPos.GetSyncData(new SynchronizeObjectParams { SyncDate = DateTime.Now.AddMinutes(-1), Pib = Servers.SeedPib, TenantId = GlobalSettings.Sesija.Tenant.Id });
            Assert.Contains(category.Id, pulled.Categories.RemovedIds);
            Assert.DoesNotContain(pulled.Categories.ObjectsToBeUpdated, x => x.Id == category.Id);
        }
    }
}
