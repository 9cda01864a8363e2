/*
 * Keeps the device's local SQLite tables and the remote POS service in step in both directions.
 * MakeSynchronize loads store settings when needed, makes sure a user is logged in and the token
 * is valid, pushes local rows changed since the stored sync time, then pulls server changes from
 * the time read before the push. PullSynchronize runs the same checks but only pulls, from a start
 * time it moves back first. Pushing gathers each table's changed and soft-deleted rows through the
 * Get...ForSync methods, mapped to DTOs, and then hard-deletes the ids the server returns; pulling
 * upserts and deletes rows through the Sync...Table methods. The last sync time in
 * Xamarin.Essentials Preferences, the _isLoading flag and StoreSettings are the state these steps
 * share.
 */
using AutoMapper;
using DataModel;
using DataModel.DTO.Apis;
using DataModel.DTO.Sync;
using MiniPOS.Entity;
using MiniPOS.Entity.Base;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure;
using Newtonsoft.Json;
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ReadOperations = SQLiteNetExtensionsAsync.Extensions.ReadOperations;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Sync state lives on the instance, so _isLoading only keeps runs apart, and StoreSettings is
    /// only reused without reloading, when the same instance is called again.
    /// </summary>
    public class SyncDataManager
    {
        /// <summary>
        /// Set while PushData or PullData is running. Either method returns at once when it finds
        /// the flag set, and its finally block clears the flag even when a step throws.
        /// </summary>
        private bool _isLoading;
        private readonly IMiniPosService _miniPosService;
        /// <summary>
        /// Local database: Set&lt;T&gt;() queries tables, and Database runs inserts, updates,
        /// deletes, raw SQL and the reads that load child rows.
        /// </summary>
        private MiniPOS.Infrastructure.DbContext _dbContext;
        private readonly ISettingsService _settingsService;
        private readonly IAuthenticationService _authenticationService;


        /// <summary>
        /// Maps local entities to the API DTOs when the push payload is built.
        /// </summary>
        public AutoMapper.IMapper Mapper { get; }

        /// <summary>
        /// Null until LoadSettings finds a store-setting record. PushData and PullData read
        /// TaxNumber and BusinessUnitCode from it, so with no record both of them throw inside
        /// their own try blocks and end as failed runs.
        /// </summary>
        public StoreSettings StoreSettings { get; private set; }

        /// <summary>
        /// Only stores the dependencies; settings are loaded on the first sync call, not here.
        /// </summary>
        public SyncDataManager(IMiniPosService miniPosService,
            DbContext dbContext,
            ISettingsService settingsService,
            IAuthenticationService authenticationService,
            IMapper mapper)
        {
            _dbContext = dbContext;
            _settingsService = settingsService;
            _authenticationService = authenticationService;
            Mapper = mapper;
            this._miniPosService = miniPosService;
        }

        /// <summary>
        /// Store settings are stored as JSON in the setting record with SettingType.StoreSetting.
        /// </summary>
        private async Task LoadSettings()
        {
            // load store settings
            var settingRecord = await _settingsService.GetSettingAsync(x => x.SettingType == (int)DataModel.Enums.SettingType.StoreSetting);
            // With no record, the previous StoreSettings is kept, which is null on a fresh
            // instance.
            if (settingRecord != null)
            {
                // Replaces the whole settings object with the deserialized JSON, so fields missing
                // from the JSON take their defaults.
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(settingRecord.Data);
            }
        }

        /// <summary>
        /// Returns quietly, with no error, when no user is logged in or the token is still invalid
        /// after one refresh attempt. Failures inside the push or the pull are swallowed there, so
        /// the caller cannot tell whether anything was sent or saved.
        /// </summary>
        public async Task MakeSynchronize()
        {
            // load settings
            if (StoreSettings == null || string.IsNullOrEmpty(StoreSettings.BusinessUnitCode))
            {
                // inicijalizuj postavke
                await LoadSettings();
            }

            // korisnik je odjavljen sa sistema
            if (GlobalSettings.User == null)
            {
                return;
            }

            // is jwt authorized
            if (!_authenticationService.IsAuthenticated)
            {
                // A single refresh attempt; the second IsAuthenticated check below decides whether
                // to go on.
                await _authenticationService.RefreshTokenAsync();
            }


            // provjeri da li je jwt token istekao
            if (!_authenticationService.IsAuthenticated)
            {
                return;
            }

            // sync local to remote
            var lastedSyncDate = Preferences.Get(SystemConstant.LastedSyncKey, DateTime.UtcNow.AddYears(-10));
            // The sync time was read just above, before this call, because a successful push
            // overwrites the key with the current time. Pulling from that newer time would skip
            // server changes made between the old sync and now. The ten-years-ago default means a
            // device with no stored key pushes and pulls everything.
            await PushData();

            // sync remote to local, from the sync time before the push
            await PullData(lastedSyncDate);
        }

        /// <summary>
        /// Pulls only, with no push, after writing a new start time into Preferences. The same
        /// settings, login and token checks as MakeSynchronize guard it.
        /// </summary>
        public async Task PullSynchronize(int days)
        {
            // load settings
            if (StoreSettings == null || string.IsNullOrEmpty(StoreSettings.BusinessUnitCode))
            {
                // inicijalizuj postavke
                await LoadSettings();
            }

            // korisnik je odjavljen sa sistema
            if (GlobalSettings.User == null)
            {
                return;
            }

            // is jwt authorized
            if (!_authenticationService.IsAuthenticated)
            {
                await _authenticationService.RefreshTokenAsync();
            }


            // provjeri da li je jwt token istekao
            if (!_authenticationService.IsAuthenticated)
            {
                return;
            }

            // Picks the pull start. It is now minus days, unless the stored time minus 15 seconds
            // falls in an earlier calendar year, in which case that older time is used. Example
            // with days = 7: a stored time from earlier this year gives now minus 7 days, even if
            // the last sync was yesterday. With no stored key, the ten-years-ago default is in an
            // earlier year, so the pull covers everything.
            var lastedSyncDate = Preferences.Get(SystemConstant.LastedSyncKey, DateTime.UtcNow.AddYears(-10));
            var syncDate = lastedSyncDate.AddSeconds(-15);
            var syncFrom = DateTime.UtcNow.ToLocalTime().AddDays(-days);

            if (syncDate.Year < DateTime.Today.Year)
            {
                syncFrom = syncDate;
            }

            // The start is written to Preferences rather than passed, because PullData() with no
            // argument reads the key. If the pull then fails or finds nothing to save, this value
            // stays stored, and the next MakeSynchronize also pushes from it.
            Preferences.Set(SystemConstant.LastedSyncKey, syncFrom);

            // sync remote to local
            await PullData();
        }

        /// <summary>
        /// Returns false when another run holds _isLoading or when any step throws. That includes a
        /// null section from a Get...ForSync method, because the HasData check on it then throws.
        /// Otherwise it returns true, whether or not anything was sent.
        /// </summary>
        private async Task<bool> PushData()
        {
            try
            {
                if (_isLoading)
                {
                    return false;
                }
                _isLoading = true;
                var lastedSyncDate = Preferences.Get(SystemConstant.LastedSyncKey, DateTime.UtcNow.AddYears(-10));
                // The window starts 15 seconds before the stored time, so rows written just around
                // the previous sync are included again. Example: a stored time of 10:00:00 selects
                // rows updated after 09:59:45.
                var syncDate = lastedSyncDate.AddSeconds(-15);
                // Local UpdatedDate columns are compared as long values, so the cutoff is
                // converted with DateTimeHelpers.GetDate before the table queries use it.
                var syncDateTicks = DateTimeHelpers.GetDate(syncDate);
                // The Get...ForSync calls run one after another against the same cutoff. A table
                // whose query throws yields a null section instead of an exception.
                var syncDataParams = new SynchronizeObjectResult
                {
                    SyncParams = new SynchronizeObjectParams()
                    {
                        Pib = StoreSettings.TaxNumber,
                        BussinesUnitCode = StoreSettings.BusinessUnitCode,
                        SyncDate = syncDate,
                        TenantId = GlobalSettings.Sesija?.Tenant?.Id
                    },
                    Categories = await GetCategoryForSync(syncDateTicks),
                    Units = await GetUnitForSync(syncDateTicks),
                    Customers = await GetCustomerForSync(syncDateTicks),
                    Operaters = await GetOperaterForSync(syncDateTicks),
                    Suppliers = await GetSupplierForSync(syncDateTicks),
                    Products = await GetProductForSync(syncDateTicks), Deposits = await GetDepositForSync(syncDateTicks),

                    Orders = await GetOrderForSync(syncDateTicks),
                    PurchaseOrders = await GetPurchaseOrderForSync(syncDateTicks)
                };
                // Sends only when some section has changes. With nothing changed, no request is
                // made and the stored sync time is left as it is.
                if (syncDataParams.Units.HasData || syncDataParams.Categories.HasData
                    || syncDataParams.Suppliers.HasData
                    || syncDataParams.Customers.HasData
                    || syncDataParams.Operaters.HasData
                    || syncDataParams.Products.HasData
                    || syncDataParams.Orders.HasData
                    || syncDataParams.PurchaseOrders.HasData
                    || syncDataParams.Deposits.HasData
                    )
                {
                    // syncProducts to server
                    var pushDataResult = await _miniPosService.PushData(syncDataParams);
                    // A null result leaves the sync time unchanged, so the same window is offered
                    // again on the next run.
                    if (pushDataResult != null)
                    {
                        // The new sync time is the device's local clock. It is set before
                        // UpdateBackClient runs, so an exception during the local deletes still
                        // keeps the advanced time while PushData returns false.
                        Preferences.Set(SystemConstant.LastedSyncKey, DateTime.UtcNow.ToLocalTime());
                        await UpdateBackClient(pushDataResult);
                    }
                }

                _isLoading = false;
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are dropped and reported only as false; the finally block below still
                // clears _isLoading.
                return false;
            }
            finally
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// Loads changed live deposits with their child rows, via recursive
        /// GetAllWithChildrenAsync, so the mapped DTOs carry them. It also collects the ids of
        /// changed soft-deleted deposits. Any exception yields null, which then makes PushData's
        /// HasData check throw.
        /// </summary>
        private async Task<SynchronizeDeposit> GetDepositForSync(long ticks)
        {
            try
            {
                var deposits =
                    await _dbContext.Database.GetAllWithChildrenAsync<Deposit>(
                        x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No, recursive: true);
                // Soft-deleted rows are loaded whole only to take their Id. UpdateBackClient does
                // not handle deposits, so these rows stay in the local table after a push.
                var removedIds = await _dbContext.Set<Deposit>()
                    .Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes).ToListAsync();

                return new SynchronizeDeposit()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.DepositDto>>(deposits),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches server changes newer than syncDate, or the stored sync time, and writes them to
        /// the local tables.
        /// </summary>
        private async Task PullData(DateTime? syncDate = null)
        {
            // Exits at once when another push or pull on this instance is in progress. Every
            // exception, including one rethrown by SaveDataToClient, is swallowed here. In that
            // case the stored sync time does not move, so the next pull asks for the same range
            // again.
            try
            {
                if (_isLoading)
                {
                    return;
                }
                _isLoading = true;
                // An explicit syncDate is used exactly as given, without the 15-second step back
                // that PushData applies.
                var lastedSyncDate = syncDate ?? Preferences.Get(SystemConstant.LastedSyncKey, DateTime.UtcNow.AddYears(-10));
                // pull data from server
                var syncDataParams = new SynchronizeObjectParams()
                {
                    Pib = StoreSettings.TaxNumber,
                    BussinesUnitCode = StoreSettings.BusinessUnitCode,
                    SyncDate = lastedSyncDate,
                    TenantId = GlobalSettings.Sesija?.Tenant?.Id
                };

                // A null response ends the pull without saving anything and without moving the
                // stored time.
                var syncData = await _miniPosService.GetSyncData(syncDataParams);
                if (syncData != null)
                {
                    // Writes only when one of these six sections has data. A response whose only
                    // changes are in Operaters or Taxes fails this check, so nothing is saved and
                    // the stored time stays put. A null section here throws and is swallowed by
                    // the catch below.
                    if (syncData.Categories.HasData
                        || syncData.Units.HasData
                        || syncData.Suppliers.HasData
                        || syncData.Customers.HasData
                        || syncData.Products.HasData
                        || syncData.Deposits.HasData
                        )
                    {
                        await SaveDataToClient(syncData);
                        // The next start time is the server's SyncDate from the response, or the
                        // local clock when that is missing. It is stored only after
                        // SaveDataToClient returns without throwing.
                        Preferences.Set(SystemConstant.LastedSyncKey,
                            (syncData.SyncParams?.SyncDate ?? DateTime.UtcNow.ToLocalTime()));

                    }
                }

                _isLoading = false;
                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// Hard-deletes local rows whose ids the server returned in each section's RemovedIds, for
        /// six sections: categories, units, operaters, suppliers, customers and products. Deposits,
        /// orders and purchase orders in the result are ignored. A null section is skipped, but a
        /// section whose RemovedIds list is null throws. That stops the remaining deletes and makes
        /// PushData return false.
        /// </summary>
        private async Task UpdateBackClient(SynchronizeObjectResult syncResult)
        {
            if (syncResult.Categories != null)
            {
                foreach (var id in syncResult.Categories.RemovedIds)
                {
                    // The parameterised DELETE removes the row without loading it first; an id
                    // with no local row simply deletes nothing.
                    await _dbContext.Database.ExecuteAsync("DELETE FROM Category WHERE Id = ?", id);
                }
            }

            if (syncResult.Units != null)
            {
                foreach (var id in syncResult.Units.RemovedIds)
                {
                    await _dbContext.Database.ExecuteAsync("DELETE FROM Unit WHERE Id = ?", id);
                }
            }

            if (syncResult.Operaters != null)
            {
                foreach (var id in syncResult.Operaters.RemovedIds)
                {
                    await _dbContext.Database.ExecuteAsync("DELETE FROM Operater WHERE Id = ?", id);
                }
            }

            if (syncResult.Suppliers != null)
            {
                foreach (var id in syncResult.Suppliers.RemovedIds)
                {
                    await _dbContext.Database.ExecuteAsync("DELETE FROM Supplier WHERE Id = ?", id);
                }
            }

            if (syncResult.Customers != null)
            {
                foreach (var id in syncResult.Customers.RemovedIds)
                {
                    await _dbContext.Database.ExecuteAsync("DELETE FROM Customer WHERE Id = ?", id);
                }
            }

            if (syncResult.Products != null)
            {
                foreach (var id in syncResult.Products.RemovedIds)
                {
                    await _dbContext.Database.ExecuteAsync("DELETE FROM Product WHERE Id = ?", id);
                }
            }
        }

        /// <summary>
        /// Splits categories updated after the cutoff by their Deleted flag: live rows go as full
        /// DTOs, soft-deleted rows only by Id. Unlike deposits and products, no child rows are
        /// loaded. The unit, supplier, customer and operater methods below follow the same pattern,
        /// and each returns null on any exception.
        /// </summary>
        internal async Task<SynchronizeCategory> GetCategoryForSync(long ticks)
        {
            try
            {
                var categories = await _dbContext.Set<Category>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No).ToListAsync();
                // Soft-deleted rows stay in the local table until UpdateBackClient removes the ids
                // the server sends back.
                var removedIds = await _dbContext.Set<Category>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes).ToListAsync();
                return new SynchronizeCategory()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.CategoryDto>>(categories),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal async Task<SynchronizeUnit> GetUnitForSync(long ticks)
        {
            try
            {
                var units = await _dbContext.Set<Unit>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No).ToListAsync();
                var removedIds = await _dbContext.Set<Unit>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes).ToListAsync();
                return new SynchronizeUnit()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.UnitDto>>(units),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal async Task<SynchronizeSupplier> GetSupplierForSync(long ticks)
        {
            try
            {
                var suppliers = await _dbContext.Set<Supplier>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No)
                    .ToListAsync();
                var removedIds = await _dbContext.Set<Supplier>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes)
                    .ToListAsync();
                return new SynchronizeSupplier()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.SupplierDto>>(suppliers),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal async Task<SynchronizeCustomer> GetCustomerForSync(long ticks)
        {
            try
            {
                var customers = await _dbContext.Set<Customer>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No)
                    .ToListAsync();
                var removedIds = await _dbContext.Set<Customer>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes)
                    .ToListAsync();
                return new SynchronizeCustomer()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.CustomerDto>>(customers),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal async Task<SynchronizeOperater> GetOperaterForSync(long ticks)
        {
            try
            {
                var operaters = await _dbContext.Set<Operater>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No)
                    .ToListAsync();
                var removedIds = await _dbContext.Set<Operater>().Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes)
                    .ToListAsync();
                return new SynchronizeOperater()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.OperaterDto>>(operaters),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same split as deposits. Products are read with recursive child loading, so the DTOs
        /// include related rows; removed products are sent by Id only.
        /// </summary>
        internal async Task<SynchronizeProduct> GetProductForSync(long ticks)
        {
            try
            {
                var products =
                    await _dbContext.Database.GetAllWithChildrenAsync<Product>(
                        x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.No, recursive: true);
                var removedIds = await _dbContext.Set<Product>()
                    .Where(x => x.UpdatedDate > ticks && x.Deleted == (int)Deleted.Yes).ToListAsync();

                return new SynchronizeProduct()
                {
                    ObjectsToBeUpdated = Mapper.Map<List<DataModel.DTO.Apis.ProductDto>>(products),
                    RemovedIds = removedIds?.Select(x => x.Id).ToList()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Orders are sent whole, with their children, and only as additions. The query has no
        /// Deleted filter and no RemovedIds list is built, so every order touched after the cutoff
        /// is included.
        /// </summary>
        internal async Task<SynchronizeOrder> GetOrderForSync(long ticks)
        {
            try
            {
                var orders =
                    await _dbContext.Database.GetAllWithChildrenAsync<Order>(x => x.UpdatedDate > ticks, recursive: true);
                return new SynchronizeOrder()
                {
                    ObjectsToBeAdded = Mapper.Map<List<DataModel.DTO.Apis.OrderDto>>(orders)
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Selects orders by OrderDate strictly between the two bounds, not by UpdatedDate, so the
        /// result does not depend on the stored sync time. Both ends are exclusive, so an order
        /// stamped exactly at fromDate is left out. The tick conversion runs outside the try, so an
        /// exception there reaches the caller instead of yielding null.
        /// </summary>
        internal async Task<SynchronizeOrder> GetOrderForUpdate(DateTime fromDate, DateTime toDate)
        {
            var fromDateTicks = DateTimeHelpers.GetDate(fromDate);
            var toDateTicks = DateTimeHelpers.GetDate(toDate);
            try
            {
                var orders =
                    await _dbContext.Database.GetAllWithChildrenAsync<Order>(x => x.OrderDate > fromDateTicks && x.OrderDate < toDateTicks, recursive: true);
                return new SynchronizeOrder()
                {
                    ObjectsToBeAdded = Mapper.Map<List<DataModel.DTO.Apis.OrderDto>>(orders)
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Purchase orders are handled like orders: whole objects with children, chosen by
        /// UpdatedDate only, sent as additions.
        /// </summary>
        internal async Task<SynchronizePurchaseOrder> GetPurchaseOrderForSync(long ticks)
        {
            try
            {
                var orders =
                    await _dbContext.Database.GetAllWithChildrenAsync<PurchaseOrder>(
                        x => x.UpdatedDate > ticks, recursive: true);
                return new SynchronizePurchaseOrder()
                {
                    ObjectsToBeAdded = Mapper.Map<List<DataModel.DTO.Apis.PurchaseOrderDto>>(orders)
                };
            }
            catch (Exception)
            {
                return null;
            }
        }


        private async Task SaveDataToClient(SynchronizeObjectResult syncData)
        {
            // Needs SyncParams.SyncDate and every section's ObjectsToBeUpdated to be non-null. A
            // missing one throws in the date loops before any table is written.
            try
            {
                // Promjenili smo UpdatedDate na Ticks -> kao long
                var syncDateMinusTwoHours = syncData.SyncParams.SyncDate.Value.AddHours(-2);

                // Caps each pulled CreatedDate and UpdatedDate at the server sync time minus two
                // hours. Example: with SyncDate 12:00, an UpdatedDate of 11:30 becomes 10:00,
                // while 09:15 is kept. Only the DTOs change here; on the insert path,
                // FixDatumKreiranja copies these capped values into the local columns.
                foreach (var productDto in syncData.Products.ObjectsToBeUpdated)
                {
                    productDto.CreatedDate = (productDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : productDto.CreatedDate);
                    productDto.UpdatedDate = (productDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : productDto.UpdatedDate);
                }

                foreach (var unitDto in syncData.Units.ObjectsToBeUpdated)
                {
                    unitDto.CreatedDate = (unitDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : unitDto.CreatedDate);
                    unitDto.UpdatedDate = (unitDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : unitDto.UpdatedDate);

                }

                // Taxes get the same cap, although PullData's has-data check never looks at this
                // section.
                foreach (var taxDto in syncData.Taxes.ObjectsToBeUpdated)
                {
                    taxDto.CreatedDate = (taxDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : taxDto.CreatedDate);
                    taxDto.UpdatedDate = (taxDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : taxDto.UpdatedDate);

                }

                foreach (var categoryDto in syncData.Categories.ObjectsToBeUpdated)
                {
                    categoryDto.CreatedDate = (categoryDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : categoryDto.CreatedDate);
                    categoryDto.UpdatedDate = (categoryDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : categoryDto.UpdatedDate);

                }

                foreach (var customerDto in syncData.Customers.ObjectsToBeUpdated)
                {
                    customerDto.CreatedDate = (customerDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : customerDto.CreatedDate);
                    customerDto.UpdatedDate = (customerDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : customerDto.UpdatedDate);

                }

                foreach (var supplierDto in syncData.Suppliers.ObjectsToBeUpdated)
                {
                    supplierDto.CreatedDate = (supplierDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : supplierDto.CreatedDate);
                    supplierDto.UpdatedDate = (supplierDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : supplierDto.UpdatedDate);

                }

                foreach (var depositDto in syncData.Deposits.ObjectsToBeUpdated)
                {
                    depositDto.CreatedDate = (depositDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : depositDto.CreatedDate);
                    depositDto.UpdatedDate = (depositDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : depositDto.UpdatedDate);

                }

                // The loops only touch dates, so their order does not matter. The table writes
                // that follow run in a fixed order: categories, units, taxes, operaters,
                // customers, suppliers, products, deposits.
                foreach (var operaterDto in syncData.Operaters.ObjectsToBeUpdated)
                {
                    operaterDto.CreatedDate = (operaterDto.CreatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : operaterDto.CreatedDate);
                    operaterDto.UpdatedDate = (operaterDto.UpdatedDate > syncDateMinusTwoHours ? syncDateMinusTwoHours : operaterDto.UpdatedDate);
                }

                // sync category
                await this.SyncCategoryTable(syncData.Categories);
                // sync unit
                await this.SyncUnitTable(syncData.Units);
                // sync tax
                await this.SyncTaxTable(syncData.Taxes);
                // sync operater
                await this.SyncOperaterTable(syncData.Operaters);
                // sync customer
                await this.SyncCustomerTable(syncData.Customers);
                // sync supplier
                await this.SyncSupplierTable(syncData.Suppliers);
                // sync product
                await this.SyncProductTable(syncData.Products);
                // sync deposit
                await this.SyncDepositTable(syncData.Deposits);
            }
            catch (Exception ex)
            {
                // Rethrows to PullData, whose catch drops the exception. Tables already written by
                // then stay written, since no transaction wraps the table calls, and the tables
                // after the failing one are not written in this pull.
                throw ex;
            }
        }

        /// <summary>
        /// In this class, runs only on the insert path of the Sync...Table methods, after BindData.
        /// It overwrites the new entity's CreatedDate and UpdatedDate with the DTO's values
        /// converted by DateTimeHelpers.GetDate. An UpdatedDate before 2020, such as an unset
        /// DateTime.MinValue, is first replaced by CreatedDate, and that change is written back
        /// onto the DTO itself. Both columns then hold the same ticks.
        /// </summary>
        public void FixDatumKreiranja(BaseModel model, AuditableEntity entity)
        {
            model.CreatedDate = DateTimeHelpers.GetDate(entity.CreatedDate);

            if (entity.UpdatedDate.Year < 2020)
            {
                entity.UpdatedDate = entity.CreatedDate;
            }
            model.UpdatedDate = DateTimeHelpers.GetDate(entity.UpdatedDate);
        }

        /// <summary>
        /// Upserts by Id, then deletes. A DTO with no matching local row is bound into a new
        /// Category, given its dates by FixDatumKreiranja and inserted. An existing row is rebound
        /// and updated in place, keeping whatever dates BindData set. Both lists must be non-null,
        /// because Any() on null throws. A RemovedIds entry with no local row is ignored.
        /// </summary>
        internal async Task<SynchronizeCategory> SyncCategoryTable(SynchronizeCategory apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Category>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Category>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        try
                        {
                            // A failing insert of one category is skipped without logging and the
                            // loop goes on. An update or delete that throws is not caught, so it
                            // ends the method and the pull.
                            await _dbContext.Database.InsertAsync(existedDbObj);
                        }
                        catch (Exception exception)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Category>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// Same flow as SyncCategoryTable, including skipping an insert that throws. Deposits are
        /// the last table SaveDataToClient writes, so an uncaught failure here leaves the earlier
        /// tables already saved.
        /// </summary>
        internal async Task<SynchronizeDeposit> SyncDepositTable(SynchronizeDeposit apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Deposit>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Deposit>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        try
                        {
                            await _dbContext.Database.InsertAsync(existedDbObj);
                        }
                        catch (Exception exception)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Deposit>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// Same upsert-then-delete flow as SyncCategoryTable, but a failing insert is not caught
        /// here. It stops the pull at this table, so taxes and every later table in
        /// SaveDataToClient are not written.
        /// </summary>
        internal async Task<SynchronizeUnit> SyncUnitTable(SynchronizeUnit apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Unit>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Unit>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        await _dbContext.Database.InsertAsync(existedDbObj);
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Unit>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// Same flow as SyncUnitTable. A throw here leaves operaters, customers, suppliers,
        /// products and deposits unwritten for this pull.
        /// </summary>
        internal async Task<SynchronizeTax> SyncTaxTable(SynchronizeTax apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Tax>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Tax>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        await _dbContext.Database.InsertAsync(existedDbObj);
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Tax>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// Like SyncUnitTable, with a demo filter on upserts. A store in demo mode keeps only DTOs
        /// whose Demo is true; any other store skips those and keeps the rest. RemovedIds are
        /// deleted whatever their Demo value.
        /// </summary>
        internal async Task<SynchronizeOperater> SyncOperaterTable(SynchronizeOperater apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {

                    // StoreSettings is non-null here, since PullData read its fields before any
                    // table was synced.
                    if (StoreSettings.Demo)
                    {
                        if (objToBeUpdated.Demo != true)
                            continue;
                    }
                    else
                    {
                        if (objToBeUpdated.Demo == true)
                            continue;
                    }

                    var existedDbObj = await _dbContext.Set<Operater>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Operater>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        await _dbContext.Database.InsertAsync(existedDbObj);
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Operater>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// The try covers both insert and update, so a product that fails either way is skipped
        /// silently and the rest still sync. The lookup before it and the deletes after it are not
        /// covered, so a throw there still ends the pull.
        /// </summary>
        internal async Task<SynchronizeProduct> SyncProductTable(SynchronizeProduct apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Product>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    try
                    {
                        if (existedDbObj == null)
                        {
                            existedDbObj = Activator.CreateInstance<Product>();
                            await existedDbObj.BindData(objToBeUpdated, _dbContext);
                            FixDatumKreiranja(existedDbObj, objToBeUpdated);
                            await _dbContext.Database.InsertAsync(existedDbObj);
                        }
                        else
                        {
                            await existedDbObj.BindData(objToBeUpdated, _dbContext);

                            await _dbContext.Database.UpdateAsync(existedDbObj);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Product>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// Same flow as SyncUnitTable. A throw here leaves suppliers, products and deposits
        /// unwritten for this pull.
        /// </summary>
        internal async Task<SynchronizeCustomer> SyncCustomerTable(SynchronizeCustomer apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Customer>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Customer>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        await _dbContext.Database.InsertAsync(existedDbObj);
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Customer>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }

        /// <summary>
        /// Same flow as SyncUnitTable. A throw here leaves products and deposits unwritten for this
        /// pull.
        /// </summary>
        internal async Task<SynchronizeSupplier> SyncSupplierTable(SynchronizeSupplier apiData)
        {
            if (apiData.ObjectsToBeUpdated.Any())
            {
                foreach (var objToBeUpdated in apiData.ObjectsToBeUpdated)
                {
                    var existedDbObj = await _dbContext.Set<Supplier>().Where(x => x.Id == objToBeUpdated.Id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj == null)
                    {
                        existedDbObj = Activator.CreateInstance<Supplier>();
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);
                        FixDatumKreiranja(existedDbObj, objToBeUpdated);
                        await _dbContext.Database.InsertAsync(existedDbObj);
                    }
                    else
                    {
                        await existedDbObj.BindData(objToBeUpdated, _dbContext);

                        await _dbContext.Database.UpdateAsync(existedDbObj);
                    }
                }
            }

            if (apiData.RemovedIds.Any())
            {
                foreach (var id in apiData.RemovedIds)
                {
                    var existedDbObj = await _dbContext.Set<Supplier>().Where(x => x.Id == id)
                        .FirstOrDefaultAsync();
                    if (existedDbObj != null)
                    {
                        await _dbContext.Database.DeleteAsync(existedDbObj);
                    }
                }
            }

            return apiData;
        }
    }
}
