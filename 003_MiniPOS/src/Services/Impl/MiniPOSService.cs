/*
 * Client for the MiniPOS backend: each method builds a URL from a GlobalSettings endpoint with
 * UriBuilder, adds path segments or query parameters, and calls IRequestService with GET or POST.
 * The catalog, settings and TCR registration calls let exceptions reach the caller. The sync,
 * push, fiscalization, Z-report and deposit calls catch every error, may show an alert through
 * IDialogService, and return null. Callers such as FiskalizacijaService therefore read null as
 * failure.
 */
using DataModel.DTO;
using DataModel.DTO.Apis;
using DataModel.DTO.Sync;
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using MiniPOS.Exceptions;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using static MiniPOS.Resources.Texts.AppResources;

namespace MiniPOS.Services.Impl
{

    public class MiniPosService : IMiniPosService
    {
        private readonly IRequestService _requestService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Dates are sent without offset or fractional seconds, e.g. 5 March 2024 14:07:09 becomes
        /// 2024-03-05T14:07:09.
        /// </summary>
        private const string DefaultDateFormat = "yyyy-MM-ddTHH:mm:ss";

        public MiniPosService(IRequestService requestService, IDialogService dialogService)
        {
            _requestService = requestService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// The catalog getters return the deserialized list without catching, so any request error
        /// reaches the caller.
        /// </summary>
        public async Task<IEnumerable<CategoryModel>> GetAllCategories()
        {
            var builder = new UriBuilder(GlobalSettings.CategoriesEndpoint);
            var url = builder.ToString();
            return await _requestService.GetAsync<IEnumerable<CategoryModel>>(url);
        }

        public async Task<IEnumerable<CustomerModel>> GetAllCustomers()
        {
            var builder = new UriBuilder(GlobalSettings.CustomersEndpoint);
            var url = builder.ToString();
            return await _requestService.GetAsync<IEnumerable<CustomerModel>>(url);
        }

        public async Task<IEnumerable<ProductModel>> GetAllProducts()
        {
            var builder = new UriBuilder(GlobalSettings.ProductsEndpoint);
            var url = builder.ToString();
            return await _requestService.GetAsync<IEnumerable<ProductModel>>(url);
        }

        public async Task<IEnumerable<UnitModel>> GetAllUnits()
        {
            var builder = new UriBuilder(GlobalSettings.UnitsEndpoint);
            var url = builder.ToString();
            return await _requestService.GetAsync<IEnumerable<UnitModel>>(url);
        }

        public async Task<IEnumerable<StoreSettingDto>> GetAllStoreSettings(string pib)
        {
            // The PIB is appended to the endpoint as a path segment.
            var builder = new UriBuilder(GlobalSettings.SettingsEndpoint + "/"+ pib);
            var url = builder.ToString();
            return await _requestService.GetAsync<IEnumerable<StoreSettingDto>>(url);
        }

        public async Task<TcrConfigurationDto> GetTcrSetting(string pib, string enu)
        {
            // PIB and ENU are appended as two path segments in that order.
            var builder = new UriBuilder(GlobalSettings.TcrSettingsEndpoint + "/"+ pib + "/" + enu);
            var url = builder.ToString();
            return await _requestService.GetAsync<TcrConfigurationDto>(url);
        }

        public async Task<FiscalSettings> RegistrujTcr(RegisterTcrInput input)
        {
            // A null endpoint is replaced by an empty string before UriBuilder parses it.
            var builder = new UriBuilder(GlobalSettings.RegisterTcrEndpoint ?? "");
            var url = builder.ToString();
            return await _requestService.PostAsync<RegisterTcrInput,FiscalSettings>(url, input);
        }

        public async Task<SynchronizeObjectResult> GetSyncData(SynchronizeObjectParams syncParams)
        {
            // Returns null on every failure, so the caller cannot tell an HTTP error from lost
            // connectivity.
            try
            {

                var syncDate = syncParams.SyncDate;
                var builder = new UriBuilder(GlobalSettings.SyncDataEndpoint);
                // The syncDate parameter is added only when a SyncDate is given; the PIB, business
                // unit and tenant are sent either way.
                if (syncDate != null)
                {
                    builder.Query = "?syncDate=" + syncDate.Value.ToString(DefaultDateFormat);
                }
                if(!string.IsNullOrEmpty(syncParams.Pib))
                {
                    // Each further parameter is appended with an ampersand to whatever query is
                    // already set.
                    builder.Query += "&pib=" + syncParams.Pib;
                }
                if (!string.IsNullOrEmpty(syncParams.BussinesUnitCode))
                {
                    builder.Query += "&bussinesUnitCode=" + syncParams.BussinesUnitCode;
                }

                /*
                 * multitenat params
                 */
                if (!string.IsNullOrEmpty(syncParams.TenantId))
                {
                    // The tenant is sent under two parameter names, tenantId and __tenant.
                    builder.Query += "&tenantId=" + syncParams.TenantId;
                    builder.Query += "&__tenant=" + syncParams.TenantId;
                }

                var url = builder.ToString();
                return await _requestService.GetAsync<SynchronizeObjectResult>(url);
            }
            catch (HttpRequestException ex)
            {
                // An HTTP error with a message shows that message in an alert, while one without a
                // message returns null silently, as does ConnectivityException. Any other error
                // shows a generic alert.
                if(string.IsNullOrEmpty(ex.Message) == false)
                {
                    await _dialogService.ShowAlertAsync(string.Format(AppResources.HttpRequestExceptionMessage, ex.Message), 
                       AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
                }
                return null;
            }
            catch (ConnectivityException)
            {
                return null;
            }
            catch (Exception ex)
            {
                _ = ex;

                await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage, 
                    AppResources.ExceptionTitle, 
                    AppResources.DialogOk);
                return null;
            }
        }

        /// <summary>
        /// Posts local data and returns the server's sync object; failures are handled as in
        /// GetSyncData.
        /// </summary>
        public async Task<SynchronizeObjectResult> PushData(SynchronizeObjectResult syncData)
        {
            try
            {

                var builder = new UriBuilder(GlobalSettings.PushLocalDataEndpoint);
                var url = builder.ToString();
                return await _requestService.PostAsync<SynchronizeObjectResult, SynchronizeObjectResult>(url, syncData);
            }
            catch (HttpRequestException ex)
            {
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    await _dialogService.ShowAlertAsync(string.Format(AppResources.HttpRequestExceptionMessage, ex.Message),
                       AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
                }
                return null;
            }
            catch (ConnectivityException)
            {
                return null;
            }
            catch (Exception ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage,
                    AppResources.ExceptionTitle,
                    AppResources.DialogOk);
                return null;
            }
        }

        /// <summary>
        /// Posts the bill to the backend's fiscalization endpoint; a null return here makes
        /// FiskalizacijaService.Fiskalizuj return null.
        /// </summary>
        public async Task<FiscalBillOutput> Fiskalizuj(BillDto order)
        {
            try
            {
                var builder = new UriBuilder(GlobalSettings.FiskalizujEndpoint);
                var url = builder.ToString();
                return await _requestService.PostAsync<BillDto, FiscalBillOutput>(url, order);
            }
            catch (HttpRequestException ex)
            {
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    await _dialogService.ShowAlertAsync(string.Format(AppResources.HttpRequestExceptionMessage, ex.Message),
                       AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
                }
                return null;
            }
            catch (ConnectivityException)
            {
                return null;
            }
            catch (Exception ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage,
                    AppResources.ExceptionTitle,
                    AppResources.DialogOk);
                return null;
            }
        }



        /// <summary>
        /// Unlike the sync and fiscalization calls, the Z-report calls also alert on
        /// ConnectivityException with a no-internet message.
        /// </summary>
        public async Task<List<OrderDto>> GetZReportData(DateTime reportDate)
        {
            try
            {
                UriBuilder builder = new UriBuilder(GlobalSettings.ZReportDataEndpoint);

                // The report date is formatted with DefaultDateFormat.
                builder.Query = "?reportDate= " + reportDate.ToString(DefaultDateFormat);
                string url = builder.ToString();

                return await _requestService.GetAsync<List<OrderDto>>(url);
            }
            catch (HttpRequestException ex)
            {
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    await _dialogService.ShowAlertAsync(string.Format(AppResources.HttpRequestExceptionMessage, ex.Message),
                        AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
                }
                return null;
            }
            catch (ConnectivityException ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.NoInternetConnection,
                        AppResources.ExceptionTitle,
                        AppResources.Ok);
                return null;
            }
            catch (Exception ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage,
                    AppResources.ExceptionTitle,
                    AppResources.DialogOk);
                return null;
            }
        }

        public async Task<ZReport> GetZReport(DateTime reportDate, string businessUnitCode, string tcrCode)
        {
            try
            {
                UriBuilder builder = new UriBuilder(GlobalSettings.ZReportEndpoint);
                builder.Query = "?reportDate= " + reportDate.ToString(DefaultDateFormat);
                // The business unit and TCR filters are added only when non-empty.
                if(!string.IsNullOrEmpty(businessUnitCode))  builder.Query += "&businessUnitCode=" + businessUnitCode;
                if (!string.IsNullOrEmpty(tcrCode)) builder.Query += "&tcrCode=" + tcrCode;
                string url = builder.ToString();
     
                return await _requestService.GetAsync<ZReport>(url);
            }
            catch (HttpRequestException ex)
            {
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    await _dialogService.ShowAlertAsync(string.Format(AppResources.HttpRequestExceptionMessage, ex.Message),
                        AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
                }
                return null;
            }
            catch (ConnectivityException ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.NoInternetConnection,
                        AppResources.ExceptionTitle,
                        AppResources.Ok);
                return null;
            }
            catch (Exception ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage,
                    AppResources.ExceptionTitle,
                    AppResources.DialogOk);
                return null;
            }
        }



        /// <summary>
        /// Posts the deposit to the backend; a null return leaves FCDC unset in
        /// FiskalizacijaService.FiskalizujDepozit.
        /// </summary>
        public async Task<FiskalizacijaDepozitResponse> FiskalizujDepozit(DepositDto deposit)
        {
            try
            {
                var builder = new UriBuilder(GlobalSettings.FiskalizujDepozitEndpoint);

                var url = builder.ToString();
                return await _requestService.PostAsync<DepositDto,FiskalizacijaDepozitResponse>(url, deposit);
            }
            catch (HttpRequestException ex)
            {
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    await _dialogService.ShowAlertAsync(string.Format(AppResources.HttpRequestExceptionMessage, ex.Message),
                       AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
                }
                return null;
            }
            catch (ConnectivityException)
            {
                return null;
            }
            catch (Exception ex)
            {
                _ = ex;
                await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage,
                    AppResources.ExceptionTitle,
                    AppResources.DialogOk);
                return null;
            }
        }
    }
}
