/*
 * Declares reads of categories, products, units and customers, store settings by pib, TCR
 * configuration by pib and enu, TCR registration, sync pull and push, Z-report queries, and the
 * Fiskalizuj and FiskalizujDepozit calls.
 */
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using MiniPOS.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IMiniPosService
    {
        Task<IEnumerable<CategoryModel>> GetAllCategories();
        Task<IEnumerable<ProductModel>> GetAllProducts();
        Task<IEnumerable<UnitModel>> GetAllUnits();
        Task<IEnumerable<DataModel.DTO.Apis.StoreSettingDto>> GetAllStoreSettings(string pib);
        Task<DataModel.DTO.Apis.TcrConfigurationDto> GetTcrSetting(string pib, string enu);
        Task<FiscalSettings> RegistrujTcr(RegisterTcrInput input);
        Task<IEnumerable<CustomerModel>> GetAllCustomers();
        Task<DataModel.DTO.Sync.SynchronizeObjectResult> GetSyncData(DataModel.DTO.Sync.SynchronizeObjectParams syncParams);
        /// <summary>
        /// PushData takes and returns the same SynchronizeObjectResult type that GetSyncData
        /// returns, so a pulled result can be sent back in the same shape.
        /// </summary>
        Task<DataModel.DTO.Sync.SynchronizeObjectResult> PushData(DataModel.DTO.Sync.SynchronizeObjectResult syncData);
        Task<List<DataModel.DTO.Apis.OrderDto>> GetZReportData(System.DateTime reportDate);
        /// <summary>
        /// Unlike GetZReportData, which takes only a date and returns a list of order DTOs, this
        /// also takes businessUnitCode and tcrCode and returns a single ZReport.
        /// </summary>
        Task<DataModel.DTO.ZReport> GetZReport(System.DateTime reportDate, string businessUnitCode, string tcrCode);

        Task<FiscalBillOutput> Fiskalizuj(BillDto order);
        Task<DataModel.DTO.Apis.FiskalizacijaDepozitResponse> FiskalizujDepozit(DataModel.DTO.Apis.DepositDto deposit);
    }
}
