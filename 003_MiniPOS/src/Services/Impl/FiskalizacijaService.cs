/*
 * Fiscalizes bills, reversals (storno) and cash deposits for the MiniPOS app, extending the shared
 * Fiskalizacija base service whose Settings, Certificate, Invoice and deposit builders it uses.
 * Each public entry point picks a route. With no internet, or with the FiskalizujLokalno setting
 * on, FiskalizujLokalno or FiskalizujDepozitLocal sign the XML with the certificate and post it
 * straight to the fiscal service; otherwise the request goes to the MiniPOS backend through
 * IMiniPosService, and reversals always take the local method. Settings and Certificate are
 * base-class state: the bill paths load them only while Settings is null, while the deposit path
 * reloads them on every call. Failures are reported to App Center or kept in Greska, then
 * rethrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Fiskalizacija;
using Fiskalizacija.Data;
using Microsoft.Extensions.Options;
using MiniPOS.AppSettings;
using MiniPOS.Models;
using Fiskalizacija.Efi;
using AutoMapper;
using System.Linq;
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using DataModel.DTO.Apis;
using System.Collections.Generic;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Implements IFiskalizacijaService on top of the library base class; the base constructor
    /// receives the repositories, logger and options, and this class adds the backend client, the
    /// XML poster and a mapper.
    /// </summary>
    public class FiskalizacijaService: Fiskalizacija.Services.FiskalizacijaService, IFiskalizacijaService
    {

        /// <summary>
        /// Backend client for the online route; its Fiskalizuj and FiskalizujDepozit calls return
        /// null instead of throwing on HTTP, connectivity and other errors.
        /// </summary>
        private readonly IMiniPosService _miniPosService;
        /// <summary>
        /// Posts signed XML to the fiscal service URL and parses the typed response, which carries
        /// the invoice FIC or the deposit FCDC.
        /// </summary>
        private readonly IRequestXmlService _requestService;

        public IMapper Mapper { get; }

        public FiskalizacijaService(IMiniPosService miniPosService, IRequestXmlService requestService,
            IMapper mapper,
            ILogger<Fiskalizacija.Services.FiskalizacijaService> logger, 
            IFiscalSettingsRepository fiscalSettingsRepository,
            ICertificateRepository certificateRepository,
            IBillRepostitory billRepostitory,
            IDepositRepostitory depositRepostitory,
            ISellerRepository sellerRepository,
            IOptions<FiscalOptions> options) : base(logger, fiscalSettingsRepository, certificateRepository, billRepostitory,
            depositRepostitory, sellerRepository, options)
        {
            _miniPosService = miniPosService;
            _requestService = requestService;
            Mapper = mapper;
        }

        /// <summary>
        /// Routes one bill and copies the resulting JIKR and IKOF onto it. When offline or with
        /// FiskalizujLokalno set, a non-null local result is returned at once; otherwise the bill
        /// goes to the backend. Returns null when the backend yields nothing, which
        /// MiniPosService.Fiskalizuj does after handling its own errors.
        /// </summary>
        public async Task<FiscalBillOutput> Fiskalizuj(BillDto order)
        {
            try
            {
                if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet || MiniPOS.AppSettings.Settings.FiskalizujLokalno)
                {
                    if (await FiskalizujLokalno(order) is FiscalBillOutput returnlocal) {
                        order.Jikr = returnlocal.Jikr;
                        order.Ikof = returnlocal.Ikof;
                        return returnlocal;
                    }
                }

                if(await FiskalizujPrekoServisa(order) is FiscalBillOutput fiskalized)
                {

                    // The analytics event is recorded only for a non-null backend result; the
                    // local path records its own event.
                    Analytics.TrackEvent($"FiskalizujPrekoServisa",
                        GlobalSettings.Sesija.GetAppInfo());
                    order.Jikr = fiskalized.Jikr;
                    order.Ikof = fiskalized.Ikof;
                    return fiskalized;

                }


                return null;
            }
            catch (Fiskalizacija.FiskalizacijaException ex)
            {
                // Both handlers report to App Center and rethrow with throw; so the caller sees
                // the original exception and stack.
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                throw;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                throw;
            }

        }

        /// <summary>
        /// Builds the reversal bill with the base GetStorno and always fiscalizes it through
        /// FiskalizujLokalno, so it never goes to the backend. The original order receives the
        /// reversal's JIKR and IKOF, and both bills are marked void. The result wraps the reversal
        /// bill and the fiscal outcome, which can be an offline result with no JIKR.
        /// </summary>
        public async Task<CancelBillOutput> Storno(BillDto order)
        {
            try
            {
                // Settings are loaded only when none are cached, using the original order's TCR,
                // PIB and cash flag.
                if (base.Settings == null)
                {
                    await base.GetSettings(order.TcrCode, order.Pib, order.CashInvoice);
                }
                var stornoBill = await base.GetStorno(order);
                if(base.Settings != null)
                {
                    // Demo mode from the settings is applied to the reversal before it is
                    // fiscalized; a null Demo counts as false.
                    stornoBill.SetDemo(base.Settings.Demo.GetValueOrDefault());
                }
                var fiskalized = await FiskalizujLokalno(stornoBill);

                // The order is updated only after a result comes back; an exception above leaves
                // it unchanged.
                order.Jikr = fiskalized.Jikr;
                order.Ikof = fiskalized.Ikof;
                order.IsVoid = true;
                stornoBill.IsVoid = true;
                return new CancelBillOutput
                {
                    Bill = stornoBill,
                    Date = fiskalized.Date,
                    Fiskalized = fiskalized.Fiskalized,
                    Ikof = fiskalized.Ikof,
                    Jikr = fiskalized.Jikr,
                    ErrorCode = fiskalized.ErrorCode,
                    ErrorMessage = fiskalized.ErrorMessage
                };

            }
            catch (Fiskalizacija.FiskalizacijaException ex)
            {
                order.Ikof = order.Ikof;
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                throw;
            }
            catch (Exception ex)
            {
                order.Ikof = order.Ikof;
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                throw;
            }

        }

        /// <summary>
        /// Sends the bill to the backend and copies JIKR and IKOF back when a result arrives; a
        /// null result passes through unchanged. Since MiniPosService.Fiskalizuj catches its own
        /// errors and returns null, null is the usual failure signal here.
        /// </summary>
        private async Task<FiscalBillOutput> FiskalizujPrekoServisa(BillDto order)
        {
            try
            {                
                var fiscal = await _miniPosService.Fiskalizuj(order);
                if(fiscal != null)
                {
                    order.Jikr = fiscal.Jikr;
                    order.Ikof = fiscal.Ikof;
                }
              
                return fiscal;

            }
            catch (Exception ex)
            {
                Greska = ex.Message;

                throw;
            }

        }

        /// <summary>
        /// Completes the bill from settings, checks and normalizes its dates, builds and signs the
        /// invoice, then posts it to the fiscal service. Returns an offline result (Fiskalized and
        /// OffLine true, no JIKR) when there is no internet or the post throws
        /// HttpRequestException.
        /// </summary>
        private async Task<FiscalBillOutput> FiskalizujLokalno(BillDto bill)
        {
            bool bezgotovinski = false;
            // A bill counts as non-cash if any of its payments is of type ACCOUNT. The
            // settings are then looked up with cashInvoice set to false.
            if (bill.BillPayments.Any(x => x.PaymentType == PaymentFiskMethodType.ACCOUNT))
            {
                bezgotovinski = true;
            }
            // The cash flag passed to GetSettings is the negation of bezgotovinski; settings
            // already cached are kept as they are, even for a different TCR or PIB.
            if (base.Settings == null)
            {
                await base.GetSettings(bill.TcrCode, bill.Pib, bezgotovinski == false);

            }

            // Both checks throw before any bill field is touched; the missing-certificate error is
            // also reported to App Center.
            if (base.Settings == null)
            {
                throw new Exception($"Konfiguracija za kasu {bill.TcrCode} ne postoji. Nije moguća fiskalizacija");
            }
            if (base.Certificate == null)
            {
                var ex = new Exception($"Sertifikat za {bill.Pib} nije pronadjen");
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                throw ex;
            }

            // Blank codes on the bill are filled from the settings; codes already set are kept.
            if (string.IsNullOrWhiteSpace(bill.BusinessUnitCode))
            {
                bill.BusinessUnitCode = base.Settings.BusinessUnitCode;
            }
            if (string.IsNullOrWhiteSpace(bill.OperaterCode))
            {
                bill.OperaterCode = base.Settings.OperaterCode;
            }
            if (string.IsNullOrWhiteSpace(bill.SoftwareCode))
            {
                bill.SoftwareCode = base.Settings.SoftwareCode;
            }

            /* standardni scenario */

            var subsequenDelivery = false;
            string lastTaxPeriod = null;
            SubseqDelivTypeSType? delivType = null;
            /* provjeravamo da li se poklapaju datumi računara i datum poslat na request ako nisu sumjnja da je neko izmjenio datum na računaru */

            var dateTime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"));
            // dateTime is the current local time formatted without fractional seconds and parsed
            // back, so it is now truncated to the whole second; diff is how far the order date
            // lies in the past.
            var diff = dateTime - bill.OrderDate;

            // A bill from another year is accepted only within the 45 days before now, e.g. a bill
            // of 28 December sent on 3 January; any other year mismatch is rejected outright.
            if (bill.OrderDate.Year != dateTime.Year && (diff.TotalDays < 0 || diff.TotalDays > 45))
            {
                throw new FiskalizacijaException("Neispravan datum, godina nije ispravna, provjerite sat na uređaju");
            }

            /* tolerišemo razliku od dva dana  */

            if (string.IsNullOrWhiteSpace(bill.Ikof))
            {

                // For a first submission (no IKOF yet), an order dated today's month and day is
                // restamped with the current time. Any other date keeps its day and marks a
                // subsequent delivery. The tax period becomes the order's month, e.g. an order of
                // 5 March 2024 gives 03/2024, and the current time is recorded as DatumFiskal. A
                // bill that already has an IKOF keeps its date.
                if (bill.OrderDate.Month == dateTime.Month && bill.OrderDate.Day == dateTime.Day)
                {
                    bill.OrderDate = DateTime.Now.FixDate();
                }
                else if (bill.OrderDate.Month < dateTime.Month)
                {
                    subsequenDelivery = true;
                    lastTaxPeriod = $"{bill.OrderDate.Month:00}/{bill.OrderDate.Year}";
                    bill.OrderDate = bill.OrderDate.FixDate();
                    bill.DatumFiskal = dateTime;
                }
                else
                {
                    subsequenDelivery = true;
                    lastTaxPeriod = $"{bill.OrderDate.Month:00}/{bill.OrderDate.Year}";
                    bill.OrderDate = bill.OrderDate.FixDate();
                    bill.DatumFiskal = dateTime;
                }

            }
            else
            {
                bill.OrderDate = bill.OrderDate.FixDate();
            }

            // diff is recomputed because the order date may have been restamped above.
            diff = dateTime - bill.OrderDate;

            // An order more than two days old sets the tax period and counts as a subsequent
            // delivery, and past 45 days it is refused. For example, an order 10 days old passes
            // as delivery type S with its own month as period, while one 50 days old throws.
            if (diff.TotalDays > 2)
            {
                lastTaxPeriod = $"{bill.OrderDate.Month:00}/{bill.OrderDate.Year}";
                subsequenDelivery = true;
                if (diff.TotalDays > 45)
                {
                    throw new FiskalizacijaException("Neispravan datum, datum ne može biti stariji od 45 dana");
                }

               

            }

            /* tolerišemo razliku od 2 minuta  */
            if (diff.TotalMinutes > 2)
            {
                // A gap above two minutes, even within the same day, also makes the bill a
                // subsequent delivery; the tax period stays null unless a branch above set it.
                subsequenDelivery = true;
            }

            // A future order date is clamped to now.
            if (bill.OrderDate > dateTime)
            {
                bill.OrderDate = dateTime;
            }

            // CashInvoice always follows bezgotovinski, overriding whatever the bill carried.
            if (bezgotovinski == false)
            {
                bill.CashInvoice = true;
            }
            if(bezgotovinski)
            {
                bill.CashInvoice = false;
            }
            bill.PriceWithVAT = true;
        
            if (base.Settings.Demo.GetValueOrDefault())
            {
                bill.SetDemo(true);
            }

            // TaxPeriod stays null for an on-time bill.
            bill.TaxPeriod = lastTaxPeriod;
            bill.Seller = AppSettings.Settings.DefaultSeller;
            if (string.IsNullOrWhiteSpace(bill.SoftwareCode))
            {
                bill.SoftwareCode = base.Settings.SoftwareCode;
            }

            // A positive Broj becomes the ordinal number; zero or negative leaves InvOrdNum as it
            // was.
            if(bill.Broj > 0)
            {
                bill.InvOrdNum = bill.Broj;
            }
            // base.Invoice converts the completed bill into the fiscal InvoiceType that is signed
            // and sent below.
            InvoiceType invoice = base.Invoice(bill, bezgotovinski);
            try
            {
                // For a seller outside VAT, the whole total is declared as a tax-free amount and
                // the VAT breakdown is removed; a null IsNotVatPayer counts as false.
                if(base.Settings.IsNotVatPayer.GetValueOrDefault())
                {
                    invoice.IsIssuerInVAT = false;
                    invoice.TaxFreeAmt = invoice.TotPrice;
                    invoice.TaxFreeAmtSpecified = true;
                    invoice.SameTaxes = null;
                    invoice.TotVATAmtSpecified = false;
                }
                // The IIC is generated with the certificate only when the built invoice has none,
                // and it is stored on the bill as IKOF, so it exists even on the offline paths
                // below.
                if (string.IsNullOrEmpty(invoice.IIC))
                {
                    Fiscalization.GenerateZki(invoice, base.Certificate);
                    bill.Ikof = invoice.IIC;
                }

                if (subsequenDelivery)
                {
                    delivType = SubseqDelivTypeSType.S;
                }

                // With no network the signed invoice is not sent. The IIC, invoice numbers and
                // delivery type are stored on the bill, and an offline result without JIKR is
                // returned, dated with the current time.
                if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                {
                    subsequenDelivery = true;
                    bill.Ikof = invoice.IIC;
                    bill.InvNum = invoice.InvNum;
                    bill.InvOrdNum = invoice.InvOrdNum;
                    bill.DelivType = (int?)delivType;
                    return new FiscalBillOutput
                    {
                        Fiskalized = true,
                        OffLine = true,
                        InvNum = invoice.InvNum,
                        InvOrdNum = invoice.InvOrdNum,
                        Date = DateTime.Now,
                        OrderDate = invoice.IssueDateTime,
                        Ikof = invoice.IIC,
                        TotalPrice = invoice.TotPrice,
                        TaxAmount = invoice.TotVATAmt,
                        BusinUnitCode = invoice.BusinUnitCode,
                        TcrCode = invoice.TCRCode,
                        OperatorCode = invoice.OperatorCode,
                        ErrorCode = 0,
                        QrCode  = bill.QrCode,
                    };
                }

                // The delivery type S is passed only for a late submission; an on-time bill goes
                // without one.
                string s = Fiscalization.InvoiceSignedString(invoice, base.Certificate, null, delivType);
                // Demo settings switch the target from the production to the test fiscal service
                // URL.
                string posturl = Fiscalization.SERVICE_URL_PRODUCTION;
                if (base.Settings.Demo.GetValueOrDefault())
                {
                    posturl = Fiscalization.SERVICE_URL_TEST;
                }
            
                // The FIC returned by the service is the JIKR written onto the bill; the result's
                // Date is the send time from the response header.
                var fic = await _requestService.PostXmlAsync<string, RegisterInvoiceResponse>(posturl, s);

                Analytics.TrackEvent($"FiskalizacijaLokalno",
                    GlobalSettings.Sesija.GetAppInfo());
                bill.Jikr = fic.FIC;
                bill.Ikof = invoice.IIC;
                return new FiscalBillOutput
                {
                    Jikr = fic.FIC,
                    Ikof = invoice.IIC,
                    BusinUnitCode = bill.BusinessUnitCode,
                    TcrCode = bill.TcrCode,
                    Date = fic.Header.SendDateTime,
                    OrderDate = invoice.IssueDateTime,
                    Fiskalized = true,
                    InvNum = invoice.InvNum,
                    TaxAmount = invoice.TotVATAmt,
                    TotalPrice = invoice.TotPrice,
                    InvOrdNum = invoice.InvOrdNum,
                    OffLine = false,
                    OperatorCode = invoice.OperatorCode,
                    QrCode = bill.QrCode,
                    ErrorCode = 0,
                    ErrorMessage = null
                };

            }
            catch (HttpRequestException ex)
            {
                // After the error is reported, a transport failure yields the same offline result
                // as having no network, and the bill keeps its IIC and numbers.
                Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                bill.Ikof = invoice.IIC;
                bill.InvNum = invoice.InvNum;
                bill.InvOrdNum = invoice.InvOrdNum;
                bill.DelivType = (int?)delivType;
                return new FiscalBillOutput
                {
                    Fiskalized = true,
                    OffLine = true,
                    InvNum = invoice.InvNum,
                    InvOrdNum = invoice.InvOrdNum,
                    Date = DateTime.Now,
                    OrderDate = invoice.IssueDateTime,
                    Ikof = invoice.IIC,
                    TotalPrice = invoice.TotPrice,
                    TaxAmount = invoice.TotVATAmt,
                    BusinUnitCode = invoice.BusinUnitCode,
                    TcrCode = invoice.TCRCode,
                    OperatorCode = invoice.OperatorCode,
                    ErrorCode = 0,
                    QrCode = bill.QrCode,
                };

            }
            catch (Exception ex)
            {
                // Only errors raised after the invoice is built reach here; the settings and date
                // checks above throw without setting Greska.
                Greska = ex.Message;
                throw;
            }

        }

        /// <summary>
        /// Fiscalizes a cash deposit directly with the fiscal service. Settings are reloaded on
        /// every call with cashInvoice true, unlike the bill path. There is no offline fallback:
        /// any failure, including HttpRequestException, sets Greska and rethrows.
        /// </summary>
        public async Task<FiskalizacijaDepozitResponse> FiskalizujDepozitLocal(DepositDto deposit)
        {
            try
            {


                await base.GetSettings(deposit.TCRCode, deposit.Pib, true);
                if (base.Settings == null)
                {
                    throw new Exception($"Ne postoji konfiguracija za kasu {deposit.TCRCode}");
                }
                if (base.Certificate == null)
                {
                    throw new Exception($"Sertifikat za Pib {deposit.Pib} NE POSTOJI");
                }

                // A WITHDRAW operation or a negative amount becomes a minus deposit and anything
                // else a plus deposit; e.g. Amount -50 with another operation type still goes to
                // DepositMinus.
                var depozitInvoice = deposit.Operation == DataModel.Enums.CashDepositOperationType.WITHDRAW || deposit.Amount < 0
                    ? this.DepositMinus(deposit.Amount, deposit.ChangeDateTime, deposit.Pib, deposit.TCRCode)
                    : this.DepositPlus(deposit.Amount, deposit.ChangeDateTime, deposit.Pib, deposit.TCRCode);

                string s = Fiscalization.DepositSignedString(depozitInvoice, base.Certificate);
                string posturl = Fiscalization.SERVICE_URL_PRODUCTION;
                if (base.Settings.Demo.GetValueOrDefault())
                {
                    posturl = Fiscalization.SERVICE_URL_TEST;
                }
                var fic = await _requestService.PostXmlAsync<string, RegisterCashDepositResponse>(posturl, s);

                // The FCDC code from the response is written onto the deposit and returned with
                // the request and response UUIDs.
                deposit.FCDC = fic.FCDC;
                return new FiskalizacijaDepozitResponse
                {
                    FCDC = fic.FCDC,
                    ChangeDateTime = deposit.ChangeDateTime,
                    RequestUUId = fic.Header.RequestUUID,
                    ResponseUUId = fic.Header.UUID
                };

            }
            catch (Exception ex)
            {
                Greska = ex.Message;
                throw;
            }
            

        }

        /// <summary>
        /// Routes the same way as Fiskalizuj: offline or with FiskalizujLokalno set, the deposit is
        /// registered locally, otherwise through the backend, which returns null on failure. FCDC
        /// is copied onto the deposit only for a non-null response.
        /// </summary>
        public async Task<FiskalizacijaDepozitResponse> FiskalizujDepozit(DepositDto deposit)
        {
            try
            {
                if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet || AppSettings.Settings.FiskalizujLokalno)
                {
                    var localStatus = await FiskalizujDepozitLocal(deposit);
                    if(localStatus != null)
                    {
                        deposit.FCDC = localStatus.FCDC;
                    }
                    return localStatus;
                }

                var fiskalizacijaResponse = await _miniPosService.FiskalizujDepozit(deposit);
                if(fiskalizacijaResponse != null)
                {
                    deposit.FCDC = fiskalizacijaResponse.FCDC;
                }
                return fiskalizacijaResponse;

            }
            catch (Exception ex)
            {
                Greska = ex.Message;
                throw;
            }

        }

        /// <summary>
        /// Message of the last caught failure; the catch blocks set it, and nothing here clears it
        /// on success.
        /// </summary>
        public string Greska { get; set; }

    }
}
