/*
 * Fiscalizes bills and cash deposits for one cash register at a time, registers and deactivates
 * registers, and cancels bills by fiscalizing negated corrective copies. The bill, deposit,
 * bill-lookup and IIC entry points start with GetSettings, which loads the register's
 * FiscalSettings into the Settings property and the company certificate into _certificate through
 * LoadCertificateData. Setup, Invoice and the send calls then read that shared instance state, so
 * those steps depend on a settings load having run first. A bill goes from FiskalizujRacun through
 * Invoice and Validate to either the service or GetOfflineResponse, and both paths store it
 * through SaveBill. Recoverable network and service failures store the bill offline with a
 * subsequent-delivery type, while other failures throw FiskalizacijaException or are recorded
 * through CreateError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Threading.Tasks;
using Fiskalizacija.Data;
using Fiskalizacija.Efi;
using Fiskalizacija.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MiniPOS.Infrastructure.Repository.FiscalImpl;

namespace Fiskalizacija.Services
{
    /// <summary>
    /// Keeps per-register state between calls. Settings, the certificate record and the loaded X509
    /// certificate are replaced by each GetSettings, RegisterTcr or DeactivateTcr call, so every
    /// later step works with whichever register the last of those calls loaded.
    /// </summary>
    public class FiskalizacijaService : IFiskalizacijaService
    {
        /// <summary>
        /// The certificate used to sign and send requests. LoadCertificateData writes it and the
        /// Certificate property exposes it, and Setup, the send calls and the IIC generation read
        /// it through one of the two.
        /// </summary>
        private X509Certificate2 _certificate;
        private readonly ILogger _logger;
        private readonly IFiscalSettingsRepository _fiscalSettingsRepository;
        private readonly ICertificateRepository _certificateRepository;
        private readonly IBillRepostitory _billRepostitory;
        private readonly IDepositRepostitory _depositRepostitory;
        private readonly ISellerRepository _sellerRepository;
        private readonly FiscalOptions _fiscalOptions;

        /// <summary>
        /// The repository record the certificate came from. Its Pib and Stamp decide whether
        /// LoadCertificateData queries the repository again or reuses this record.
        /// </summary>
        private Sertifikat _sertifikat;

        /// <summary>
        /// Null until GetSettings, RegisterTcr or DeactivateTcr sets it. Setup reads its Demo flag,
        /// and FiskalizujRacun takes its default codes from it.
        /// </summary>
        public FiscalSettings Settings { get; set; }

        /// <summary>
        /// The settings, certificate, bill and deposit repositories fall back to default instances
        /// when they arrive null. The seller repository and the logger are kept as given.
        /// options.Value is read before anything else, so options itself must not be null.
        /// </summary>
        public FiskalizacijaService(ILogger<FiskalizacijaService> logger,
            IFiscalSettingsRepository fiscalSettingsRepository,
            ICertificateRepository certificateRepository,
            IBillRepostitory billRepostitory,
            IDepositRepostitory depositRepostitory,
            ISellerRepository sellerRepository, 
            IOptions<FiscalOptions> options)
        {
            _logger = logger;
            _fiscalOptions = options.Value;
            _fiscalSettingsRepository = fiscalSettingsRepository;
            _certificateRepository = certificateRepository;
            _billRepostitory = billRepostitory;
            _depositRepostitory = depositRepostitory;
            _sellerRepository = sellerRepository;
            if (_fiscalSettingsRepository == null) _fiscalSettingsRepository = new FiscalSettingsRepository();
            if (_certificateRepository == null) _certificateRepository = new CertificateRepository();
            if (_billRepostitory == null) _billRepostitory = new BillRepostitory(null);
            if (_depositRepostitory == null) _depositRepostitory = new DepositRepostitory();
        }

        /// <summary>
        /// Passed as a callback that configures each client. Demo mode comes from Settings when
        /// they are loaded, and from the static flag otherwise.
        /// </summary>
        public void Setup(FiscalizationServicePortTypeClient fs)
        {
            // When Settings exists, its Demo decides the mode even when it is null (which counts
            // as false). The static Fiscalization.Demo flag is used only while no settings are
            // loaded.
            var demo = false;
            if (Settings != null) demo = Settings.Demo ?? false;
            else demo = Fiscalization.Demo;

            // The production endpoint is the default, and only a true demo flag switches to the
            // test endpoint, so a register with unknown demo state sends to production.
            string URL_EFI = Fiscalization.SERVICE_URL_PRODUCTION;
            if (demo)
            {
                URL_EFI = Fiscalization.SERVICE_URL_TEST;
            }

            fs.Endpoint.Address = new System.ServiceModel.EndpointAddress(URL_EFI);
            // Twenty seconds each for sending and receiving. A slower service shows up as a
            // TimeoutException or CommunicationException, which FiskalizujRacun turns into an
            // offline bill with delivery type SERVICE.
            fs.Endpoint.Binding.SendTimeout = System.TimeSpan.FromSeconds(20);
            fs.Endpoint.Binding.ReceiveTimeout = System.TimeSpan.FromSeconds(20);

            // These assignments change process-wide ServicePointManager state, so they affect
            // every HTTP call in the process, not only this client.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
            // This assignment replaces the whole protocol set instead of adding to it, so
            // ServicePointManager-based connections offer only TLS 1.1 and 1.2 from here on.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11;
        }

        /// <summary>
        /// Callers can read it, but only this class sets it, and in practice LoadCertificateData
        /// writes the backing field directly.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get => _certificate;
            private set => _certificate = value;
        }


        /// <summary>
        /// Loads the register settings and the company certificate. It throws
        /// FiskalizacijaException -201 when the register is unknown for this PIB.
        /// </summary>
        public async Task GetSettings(string tcrCode, string pib, bool stamp)
        {
            // All registers of the PIB are fetched, and the first one whose TcrCode matches
            // exactly is used, so duplicate codes resolve to the first in repository order. A null
            // result from GetByPib makes FirstOrDefault throw ArgumentNullException.
            var sve = await _fiscalSettingsRepository.GetByPib(pib);
            Settings = sve.FirstOrDefault(p => p.TcrCode == tcrCode);
            if (Settings == null) throw new FiskalizacijaException("Registration Settings for this Cash Register not found", "-201");
            // Settings is assigned above because LoadCertificateData reads Settings.Pib. The stamp
            // flag selects which certificate kind is tried first.
            await LoadCertificateData(stamp);
            if (_certificate == null) throw new FiskalizacijaException("Certificate for this Company not found", "-201");
        }
        

        /// <summary>
        /// A deposit whose time differs from now by more than one day in either direction is sent
        /// as a NOINTERNET late delivery. A non-negative amount is INITIAL, a negative one is
        /// WITHDRAW.
        /// </summary>
        public async Task<FiscalDepositOutput> FiskalizujDepozit(CashDepositDto deposit)
        {
            var noInternet = false;
            // Deposits always ask for the stamp certificate first. LoadCertificateData falls back
            // to the other kind when no stamp record exists.
            await GetSettings(deposit.TCRCode, deposit.Pib, true);
            if (_certificate == null)
                await LoadCertificateData(true);

            SubseqDelivTypeSType? delivType = null;

            var now = DateTime.Now;
            // The signed gap in days between the deposit time and now. Math.Abs makes past and
            // future dates behave the same. For example, a deposit dated 36 hours ago gives -1.5
            // and is sent as NOINTERNET, while one dated 12 hours ahead gives 0.5 and goes as a
            // normal send.
            var razlikaVremena = (deposit.ChangeDateTime - now).TotalDays;

            if (Math.Abs(razlikaVremena) > 1)
            {
                noInternet = true;
            }

            if (noInternet)
            {
                delivType = SubseqDelivTypeSType.NOINTERNET;
            }

            CashDepositType depos = null;
            // A zero amount counts as INITIAL. Only a strictly negative amount becomes WITHDRAW,
            // and DepositMinus then sends its absolute value.
            if (deposit.Amount >= 0)
            {
                depos = DepositPlus(deposit.Amount, deposit.ChangeDateTime, deposit.Pib, deposit.TCRCode);
            }
            else
            {
                depos = DepositMinus(deposit.Amount, deposit.ChangeDateTime, deposit.Pib, deposit.TCRCode);
            }

            // Setup is passed as the client configuration callback, so endpoint, timeouts and TLS
            // settings are applied before the call. The demo flag comes from the loaded Settings.
            var efiResponse = await Fiscalization.RegisterCasheDepositAsync(depos, _certificate, Setup, delivType, Settings.Demo ?? false);

            // The caller's deposit gets the FCDC and the FixDate-normalised time taken from the
            // sent payload, so the stored record matches what the service received.
            deposit.Fcdc = efiResponse.FCDC;
            deposit.ChangeDateTime = depos.ChangeDateTime;

            var resp = new FiscalDepositOutput
            {
                ChangeDateTime = depos.ChangeDateTime,
                FCDC = efiResponse.FCDC,
                Fiscalized = true,
            };

            // The deposit is saved only after the registration returned, because this method has
            // no catch. A failed send propagates and nothing is stored.
            await SaveDeposit(deposit);

            return resp;
        }

        public async Task<FiscalDepositOutput> FiskalizujDepozitMinus(CashDepositDto deposit)
        {
            var noInternet = false;
            // Settings and the stamp certificate are loaded exactly as for FiskalizujDepozit.
            // Whatever sign the caller passes, the operation below is always WITHDRAW.
            await GetSettings(deposit.TCRCode, deposit.Pib, true);
            SubseqDelivTypeSType? delivType = null;
            if (noInternet)
            {
                delivType = SubseqDelivTypeSType.NOINTERNET;
            }

            // The amount is forced negative before saving, while DepositMinus sends its absolute
            // value.
            if (deposit.Amount > 0) deposit.Amount = -deposit.Amount;

            var depos = DepositMinus(deposit.Amount, deposit.ChangeDateTime, deposit.Pib, deposit.TCRCode);
            // The send uses the same callback and demo flag as FiskalizujDepozit. The FCDC and
            // normalised time from it are copied back before the save.
            var efiResponse = await Fiscalization.RegisterCasheDepositAsync(depos, _certificate, Setup, delivType, Settings.Demo ?? false);

            deposit.Fcdc = efiResponse.FCDC;
            deposit.ChangeDateTime = depos.ChangeDateTime;
            var resp = new FiscalDepositOutput
            {
                ChangeDateTime = depos.ChangeDateTime,
                FCDC = efiResponse.FCDC,
                Fiscalized = true,
            };

            await SaveDeposit(deposit);

            return resp;
        }


        /// <summary>
        /// A missing, blank or all-zero Guid Id gets a fresh Guid before insert. Any other non-Guid
        /// Id is kept as it is.
        /// </summary>
        public async Task SaveDeposit(CashDepositDto deposit)
        {
            // Fix unasigned ID (long for Dodavanje deposita inserts with ID = 0 )
            if (Guid.TryParse(deposit.Id, out Guid uniqueId))
            {
                // A Guid other than Guid.Empty is kept unchanged, so saving the same deposit
                // object twice reuses its Id.
                if (uniqueId.Equals(Guid.Empty))
                {
                    deposit.Id = Guid.NewGuid().ToString();
                }
            }
            else if (string.IsNullOrWhiteSpace(deposit.Id))
            {
                deposit.Id = Guid.NewGuid().ToString();
            }

            // This always inserts. The method does not look for an existing deposit with the same
            // Id first.
            await _depositRepostitory.Create(deposit);
        }

        /// <summary>
        /// Cancels a stored bill by fiscalizing a negated copy as a corrective invoice that points
        /// to the original IIC. The sign of every amount and quantity is flipped, and a new ordinal
        /// number is taken for the current year.
        /// </summary>
        public async Task<CancelBillOutput> StornoRacuna(string ikof, bool bezgotovinski = false)
        {
            // Only null is rejected here. An empty string goes on to the lookup and ends in the
            // 3001 result when no bill matches.
            if (ikof == null) throw new ArgumentNullException(nameof(ikof));

            // The stored bill is loaded and then changed in place into the cancellation copy. That
            // same object is returned in the output.
            var bill = await _billRepostitory.GetBillAsync(ikof);
            if (bill == null)
            {
                // A missing bill is reported with ErrorCode 3001 and Fiskalized = false instead of
                // an exception, so callers must check the output.
                return new CancelBillOutput
                {
                    Bill = null,
                    Fiskalized = false,
                    Date = DateTime.Now.FixDate(),
                    Ikof = ikof,
                    Jikr = null,
                    ErrorCode = 3001,
                    ErrorMessage = "The bill with IKOF " + ikof + " not found in local database",
                };
            }

            // A negative stored total is taken to mean the bill was already cancelled.
            if (bill.TotalPrice < 0)
                throw new FiskalizacijaException("Ovaj račun je već stornoran");

            // The reference copies the original OrderDate before the next lines overwrite it.
            // Moving this after the date change would point the corrective invoice at the wrong
            // issue time.
            bill.CorrectiveInvoice = new CorrectiveInvoiceDto
            {
                IkofRef = ikof,
                IssueDateTime = bill.OrderDate,
                Type = CorrectiveInvoiceType.CORRECTIVE,
            };
            bill.OrderStatusId = 99;

            // The copy is issued now. The year of this date also selects the numbering sequence in
            // GetNextInvNo.
            bill.OrderDate = DateTime.Now.FixDate();

            // The number comes from the sequence for the bill's cash flag, register, business unit
            // and current year, and it is written to both InvOrdNum and Broj.
            var nextId = await _billRepostitory.GetNextInvNo(bill.CashInvoice, bill.TcrCode, bill.BusinessUnitCode, bill.OrderDate.Year);
            bill.InvOrdNum = nextId;
            bill.Broj = nextId;

            // Notes records the original OrderNo before the next statement replaces it, so these
            // two lines must stay in this order.
            bill.Notes = $"Storno {bill.OrderNo}";

            // A bare number of up to nine digits is shorter than 10 characters, so Invoice
            // rebuilds OrderNo from business unit, ordinal number, year and register.
            bill.OrderNo = nextId.ToString();
            bill.InvNum = nextId.ToString();
            // A new ExternalId keeps the copy apart from the original record, which still holds
            // the old one.
            bill.ExternalId = Guid.NewGuid().ToString();

            // For example, a total of 120.00 with tax 20.00 becomes -120.00 and -20.00. Validate
            // accepts the negative cash total only because CorrectiveInvoice was set above.
            bill.TotalPrice = -bill.TotalPrice;
            bill.TaxAmount = -bill.TaxAmount;
            bill.DiscountAmount = -bill.DiscountAmount;
            if (bill.BillLines != null)
            {
                foreach (var item in bill.BillLines)
                {
                    // Prices stay positive and only quantities are negated. A line of 3 at 10.00
                    // becomes -3 at 10.00.
                    item.Quantity = -item.Quantity;
                }
            }

            // The IIC and JIKR are cleared so FiskalizujRacun signs the copy as a new invoice
            // rather than matching the original.
            bill.Ikof = null;
            bill.Jikr = null;

            if (bill.BillPayments != null)
            {
                foreach (var item in bill.BillPayments)
                {
                    item.Amount = -item.Amount;
                }
            }

            // FiskalizujRacun reloads settings from the bill's own TcrCode and PIB, so the copy
            // goes to the same register as the original.
            var response = await FiskalizujRacun(bill);

            bill.Ikof = response.Ikof;
            // An offline or unsent copy leaves Jikr at null, as cleared above. The new IIC, number
            // and date are still copied so the caller sees the stored copy.
            if (response.Fiskalized)
                bill.Jikr = response.Jikr;
            bill.InvNum = response.InvNum;
            bill.InvOrdNum = response.InvOrdNum;
            bill.OrderDate = response.Date;

            return new CancelBillOutput
            {
                Bill = bill,
                Fiskalized = response.Fiskalized,
                Date = response.Date,
                Ikof = response.Ikof,
                Jikr = response.Jikr,
                ErrorCode = response.ErrorCode,
                ErrorMessage = response.ErrorMessage,
            };
        }

        /// <summary>
        /// Rejects or normalises a bill before building the invoice. It throws
        /// FiskalizacijaValidtionException with the offending field in Data. It also fills missing
        /// TaxIds and a zero TotalPrice, and for cash bills it moves the buyer's name into the
        /// notes.
        /// </summary>
        private void Validate(BillDto order)
        {
            // The same Broj fallback as in FiskalizujRacun, so a bill passed straight to Invoice
            // also gets its ordinal number.
            if (order.Broj > 0 && order.InvOrdNum == 0) order.InvOrdNum = order.Broj;

            if (order.CashInvoice)
            {
                if (order.Buyer != null)
                {
                    // A null Notes is concatenated as empty, so the result then starts with "
                    // Kupac: " followed by the name.
                    order.Notes = order.Notes + " Kupac: " + order.Buyer.Name;
                    // A buyer without a PIB is dropped after the name has been copied into Notes,
                    // so the invoice carries no Buyer block for it.
                    if (String.IsNullOrEmpty(order.Buyer.Pib))
                        order.Buyer = null;
                }

                // BillLines is dereferenced without a null check on cash invoices. Bill lines take
                // priority over summary references.
                if (order.BillLines.Count > 0)
                    order.SumInvoiceRefs = null;

                // A negative cash invoice is allowed only as a corrective invoice, which is why
                // the cancellation paths set CorrectiveInvoice before fiscalizing.
                if (order.TotalPrice < 0 && order.CorrectiveInvoice == null)
                    throw new FiskalizacijaException("Negative amount of invoice only allowed with corective invoice!", "-301");
            }

            if (order.BillLines != null && order.BillLines.Any())
            {
                // The line total is computed once, before the loop fills in missing TaxIds. The
                // TotalPrice checks after the loop compare against this value.
                var ukupnoStavke = order.GetTotals().Total;
                // The allowed rates come from configuration. A line whose rate is not in that list
                // rejects the whole bill, with the rate stored under "Bill.BillLine.TaxRate".
                var stope = _fiscalOptions.TaxRates;
                foreach (var stavka in order.BillLines)
                {
                    if (!stope.Contains(stavka.TaxRate))
                    {
                        var poruka = $"Invalid Tax Rate {stavka.TaxRate} in bill line {stavka.ProductName}";
                        _logger.LogError(poruka);
                        throw new FiskalizacijaValidtionException(poruka) { Data = { { "Bill.BillLine.TaxRate", stavka.TaxRate } } };
                    }

                    // A buyer with a TIC may only have zero-rate lines. Invoice repeats this rule
                    // by forcing VR to 0.
                    if (!String.IsNullOrWhiteSpace(order.Buyer?.TIC) && stavka.TaxRate != 0)
                    {
                        var poruka = $"Invalid Tax Rate for diplomatic Buyer {stavka.TaxRate} in bill line {stavka.ProductName}";
                        _logger.LogError(poruka);
                        throw new FiskalizacijaValidtionException(poruka) { Data = { { "Bill.BillLine.TaxRate", stavka.TaxRate } } };
                    }

                    // Price must be positive. The sign of a line belongs on Quantity, which is
                    // what the cancellation methods negate.
                    if (stavka.Price <= 0)
                    {
                        var poruka = $"Invalid Price ({stavka.Price}) (Price MUST me > 0) in bill line {stavka.ProductName}";
                        _logger.LogError(poruka);
                        throw new FiskalizacijaValidtionException(poruka) { Data = { { "Bill.BillLine.Price", stavka.Price } } };
                    }

                    // Zero quantities are rejected, while negative ones pass, because the
                    // cancellation copies carry their sign on Quantity.
                    if (stavka.Quantity == 0)
                    {
                        var poruka = "Invalid Quantity - Quantity MUST me <> 0 in bill line " + stavka.ProductName;
                        _logger.LogError(poruka);
                        throw new FiskalizacijaValidtionException(poruka) { Data = { { "Bill.BillLine.Quantity", stavka.Quantity } } };
                    }

                    // Default TaxIds are C for rate 0, B for 7 and A for 21. Any other rate keeps
                    // a blank TaxId.
                    if (String.IsNullOrWhiteSpace(stavka.TaxId))
                    {
                        if (stavka.TaxRate == 0)
                            stavka.TaxId = "C";
                        else if (stavka.TaxRate == 7)
                            stavka.TaxId = "B";
                        else if (stavka.TaxRate == 21)
                            stavka.TaxId = "A";
                    }
                }

                // A TotalPrice of zero means "not supplied" and is replaced by the sum of the
                // lines. Any other value must match that sum within 0.05.
                if (order.TotalPrice == 0) order.TotalPrice = ukupnoStavke;

                // For example, lines summing to 100.00 accept a TotalPrice of 100.04 but reject
                // 100.06 with the TotalPrice key in Data.
                if (Math.Abs(order.TotalPrice - ukupnoStavke) > 0.05m)
                {
                    var poruka = $"Invalid TotalPrice {order.TotalPrice:n2} and in bill lines = {ukupnoStavke:n2}";
                    _logger.LogError(poruka);
                    throw new FiskalizacijaValidtionException(poruka) { Data = { { "TotalPrice", order.TotalPrice } } };
                }

                // The condition below compares TotalPrice with the line total, not with
                // sumaPlacanja; the payment sum only appears in the message.
                if (order.BillPayments != null && order.BillPayments.Any())
                {
                    var sumaPlacanja = order.BillPayments.Sum(x => x.Amount);
                    if (Math.Abs(order.TotalPrice - ukupnoStavke) > 0.05m)
                    {
                        var poruka = $"Invalid Payment SUM. Order total is {order.TotalPrice:n2} and sum of payments is: {sumaPlacanja:n2}";
                        _logger.LogError(poruka);
                        throw new FiskalizacijaValidtionException(poruka) { Data = { { "BillPayments", sumaPlacanja } } };
                    }
                }
            }
        }

        /// <summary>
        /// Fiscalizes one bill. When the service cannot be reached, or when it answers with code 2
        /// or a code above 899, the bill is signed, stored offline and returned with Fiskalized =
        /// false instead of throwing. Other fault codes throw FiskalizacijaException. Unexpected
        /// exceptions are stored through CreateError and returned with ErrorCode -15.
        /// </summary>
        public async Task<FiscalBillOutput> FiskalizujRacun(BillDto order)
        {
            // Non-cash is simply the opposite of CashInvoice, and it sets TypeOfInv to NONCASH
            // both inside Invoice and again in the try block.
            var bezgotovinski = !order.CashInvoice;

            // CashInvoice doubles as the stamp flag: cash bills ask for the stamp certificate
            // first and non-cash bills for the other kind, with LoadCertificateData falling back
            // to the remaining kind.
            await GetSettings(order.TcrCode, order.Pib, order.CashInvoice);
            if (_sertifikat == null)
                throw new Exception("Certificate for " + order.Pib + " does not exists");

            if (Settings == null)
                throw new Exception("Configuration for TcrCode " + order.TcrCode + " does not exists");

            if (Settings.Demo == true)
            {
                order.SetDemo(true);
            }

            // Blank header fields are filled from the register settings and non-blank caller
            // values are kept. SoftwareCode is an exception, because it is overwritten from
            // Settings further down either way.
            if (String.IsNullOrWhiteSpace(order.Pib))
                order.Pib = Settings.Pib;
            if (String.IsNullOrWhiteSpace(order.BusinessUnitCode))
                order.BusinessUnitCode = Settings.BusinessUnitCode;
            if (String.IsNullOrWhiteSpace(order.SoftwareCode))
                order.SoftwareCode = Settings.SoftwareCode;
            if (String.IsNullOrWhiteSpace(order.OperaterCode))
                order.OperaterCode = Settings.OperaterCode;

            // Broj is a fallback for InvOrdNum. When both are zero, the next number is taken for
            // this register, business unit and year.
            if (order.Broj > 0 && order.InvOrdNum == 0) order.InvOrdNum = order.Broj;

            if (order.InvOrdNum == 0)
            {
                // The year comes from OrderDate as received, before the normalisation below may
                // move the date to now.
                order.InvOrdNum = await _billRepostitory.GetNextInvNo(order.CashInvoice, order.TcrCode, order.BusinessUnitCode, order.OrderDate.Year);
            }

            // A bill that arrives with an IIC already stored and confirmed with a JIKR is not sent
            // again. The stored confirmation is reported instead.
            if (!string.IsNullOrWhiteSpace(order.Ikof))
            {
                // Only a stored bill that already has a JIKR short-circuits. A stored bill without
                // one falls through and is signed and sent again.
                var postojeciRacun = await _billRepostitory.GetBillAsync(order.Ikof);
                if (postojeciRacun != null)
                {
                    if (Settings.Demo == true) postojeciRacun.SetDemo(true);
                    // The returned output takes the JIKR from the stored bill and every other
                    // value from the incoming order.
                    if (!String.IsNullOrWhiteSpace(postojeciRacun.Jikr))
                        return new FiscalBillOutput
                        {
                            Fiskalized = true,
                            OffLine = false,
                            Jikr = postojeciRacun.Jikr,
                            InvNum = order.InvNum,
                            InvOrdNum = order.InvOrdNum,
                            Date = DateTime.Now.FixDate(),
                            Ikof = order.Ikof,
                            TotalPrice = order.TotalPrice,
                            TaxAmount = order.TaxAmount,
                            BusinUnitCode = order.BusinessUnitCode,
                            TcrCode = order.TcrCode,
                            OperatorCode = order.OperaterCode,
                            ErrorCode = 0,
                            QrCode = order.QrCode,
                        };
                }
            }


            var noInternet = false;

            order.SoftwareCode = Settings.SoftwareCode;

            // An order date at midnight today is read as "date only" and replaced with the current
            // time.
            var now = DateTime.Now.FixDate();
            if (order.OrderDate.Day == now.Day && order.OrderDate.Month == now.Month &&
                order.OrderDate.Year == now.Year && order.OrderDate.Hour == 0 && order.OrderDate.Minute == 0 &&
                order.OrderDate.Second == 0)
            {
                order.OrderDate = now;
            }
            // UTC dates go through LokalnoVreme, and all other kinds through FixDate, the same
            // helper that produced now.
            if (order.OrderDate.Kind == DateTimeKind.Utc)
            {
                order.OrderDate = order.OrderDate.LokalnoVreme(false);
            }
            else
            {
                order.OrderDate = order.OrderDate.FixDate();
            }
            // Positive when the order is in the past. A gap of more than two minutes (or two days)
            // marks the later send as NOINTERNET, so the service accepts a late delivery.
            var razlikaVremena = (now - order.OrderDate).TotalSeconds;
            // For example, an order 90 seconds old gives 90: it is logged, but 1.5 minutes is not
            // above 2, so it is sent normally. An order 5 minutes old gives 300, and 300 / 60 = 5
            // marks it NOINTERNET.
            if (razlikaVremena > 1)
            {
                _logger.LogInformation($"Razlikuje se vreme porudzbe {order.OrderDate} i trenutno vreme {now} razika u sekundama {razlikaVremena} utcNow = {DateTime.UtcNow} Now = {DateTime.Now}");
                if (razlikaVremena > 2 * 24 * 60 * 60)
                {
                    noInternet = true;
                    if (string.IsNullOrWhiteSpace(order.Ikof))
                        razlikaVremena = (now - order.OrderDate).TotalSeconds;
                }
                else if (Math.Abs(razlikaVremena/60) > 2)
                {
                    noInternet = true;
                    razlikaVremena = (now - order.OrderDate).TotalSeconds;
                    _logger.LogInformation($"Vreme na porudzbi {order.OrderDate} starije od dva minuta *MARKER NOINTERNET*");
                }
                else if (string.IsNullOrWhiteSpace(order.Ikof))
                    razlikaVremena = (now - order.OrderDate).TotalSeconds;
            }
            else if (string.IsNullOrWhiteSpace(order.Ikof))
            {
                // A date within one second of now, or ahead of it, is snapped to now when the bill
                // has no IIC yet. A bill that already carries an IIC keeps its own date.
                order.OrderDate = now;
            }
            // Future order dates are pulled back to now.
            if (now < order.OrderDate)
            {
                _logger.LogInformation($"Vreme na porudzbi {order.OrderDate} je vece od trenutnog vremena vracam ga na sada");
                order.OrderDate = now;
                razlikaVremena = (now - order.OrderDate).TotalSeconds;
            }

            if (order.DueDate.HasValue)
            {
                // The due date is reduced to a date without time, and it never falls before the
                // order date.
                if (order.DueDate.Value < order.OrderDate)
                    order.DueDate = DateTime.Today;
                else
                    order.DueDate = new DateTime(order.DueDate.Value.Year, order.DueDate.Value.Month, order.DueDate.Value.Day);
            }

            // A provisional output built from the header values. The success path replaces it, the
            // duplicate checks return it with the stored JIKR, and the generic catch returns it
            // with an error code.
            var resp = new FiscalBillOutput
            {
                Jikr = null,
                Fiskalized = false,
                Date = order.OrderDate,
                OrderDate = order.OrderDate,
                InvNum = order.OrderNo,
                OperatorCode = order.OperaterCode,
                TcrCode = order.TcrCode,
                BusinUnitCode = order.BusinessUnitCode,
                TotalPrice = order.TotalPrice,
                TaxAmount = order.TaxAmount,
                Ikof = null,
            };

            if (order.Seller == null)
            {
                // The seller is looked up by PIB only when the caller supplied none. A failed
                // lookup ends in the validation exception below.
                order.Seller = await _sellerRepository.Get(order.Pib);
            }

            if (order.Seller == null)
            {
                throw new FiskalizacijaValidtionException("Seller is NULL, You must have Seller in invoice");
            }

            // For this one seller ID, a positive invoice always reloads the seller from the
            // repository, even when one was supplied.
            if (order.TotalPrice > 0 && order.Pib == "02343029") order.Seller = await _sellerRepository.Get(order.Pib);


            // Invoice runs Validate and may throw here. This is outside the try block below, so
            // validation errors reach the caller directly and are not stored through CreateError.
            var invoice = Invoice(order, bezgotovinski);
            // Non-VAT payers send the whole total as tax-free and no VAT summaries.
            if (Settings.IsNotVatPayer ?? false)
            {
                invoice.IsIssuerInVAT = false;
                invoice.SameTaxes = null;
                invoice.TotVATAmtSpecified = false;
                invoice.TaxFreeAmt = invoice.TotPrice;
                invoice.TaxFreeAmtSpecified = true;
            }

            // order.Ikof now holds whatever IIC the invoice carries. An empty one is signed later
            // through GenerateZki, after the connectivity and zero-total checks.
            order.Ikof = invoice.IIC;
        
            resp.Ikof = invoice.IIC;
            resp.TotalPrice = invoice.TotPrice;
            resp.TaxAmount = invoice.TotVATAmt;

            // The IIC is generated inside Invoice(), so this check catches a bill whose content
            // matches an already confirmed one.
            if (!String.IsNullOrEmpty(order.Ikof))
            {
                if (await _billRepostitory.IkofExists(order.Ikof))
                {
                    // The IIC is already known to exist, so the stored record is read only to see
                    // whether it was confirmed with a JIKR.
                    var existing = await _billRepostitory.GetBillAsync(order.Ikof);
                    if (!String.IsNullOrEmpty(existing.Jikr))
                    {
                        resp.InvNum = invoice.InvNum;
                        resp.InvOrdNum = invoice.InvOrdNum;
                        resp.QrCode = order.QrCode;
                        resp.Jikr = existing.Jikr;
                        resp.Fiskalized = true;
                        _logger.LogInformation($"Račun već ima IKOF i Jikr prethodno fiskalizovan postoji u evidenciji računa {order.Ikof}");
                        return resp;
                    }
                }
            }

            SubseqDelivTypeSType? delivType = null;
            // The catch clauses below go from most to least specific. FaultException<FaultDetail>
            // derives from FaultException, which derives from CommunicationException, so putting a
            // base type first would take over the more specific cases. TimeoutException and
            // HttpRequestException are separate types.
            try
            {
                // Invoice already set NONCASH from the same flag. This repeats the assignment on
                // the finished payload.
                if (bezgotovinski)
                    invoice.TypeOfInv = InvoiceSType.NONCASH;

                if (noInternet)
                {
                    delivType = SubseqDelivTypeSType.NOINTERNET;
                }
                // When connectivity fails, the invoice is stored offline before any send is tried.
                var hasNet = await ProveriInternet();
                if (!hasNet)
                {
                    delivType = SubseqDelivTypeSType.NOINTERNET;
                    _logger.LogInformation($"Nema internata račun offline {invoice.IIC}");
                    return await GetOfflineResponse(invoice, order, SubseqDelivTypeSType.NOINTERNET);
                }

                // Zero-total invoices are never sent. They are stored through the offline path but
                // reported as not offline.
                if (invoice.TotPrice == 0)
                {
                    _logger.LogInformation($"Iznos računa je 0 {invoice.IIC}");
                    var offlineResp = await GetOfflineResponse(invoice, order, delivType: SubseqDelivTypeSType.NOINTERNET);
                    offlineResp.OffLine = false;
                    return offlineResp;
                }

                // Signing happens only while the IIC is still empty. The result is then copied to
                // both the bill and the output, so all three carry the same IIC.
                if (string.IsNullOrWhiteSpace(invoice.IIC))
                {
                    Fiscalization.GenerateZki(invoice, Certificate);
                    order.Ikof = invoice.IIC;
                    resp.Ikof = invoice.IIC;
                }

                BillDto prethodno = null;
                // This third duplicate check runs against the final IIC, right before the send,
                // and it also picks up an earlier offline copy of the same invoice.
                if (await _billRepostitory.IkofExists(invoice.IIC))
                {
                    prethodno = await _billRepostitory.GetBillAsync(invoice.IIC);
                    if (prethodno != null)
                    {
                        if (!String.IsNullOrEmpty(prethodno.Jikr))
                        {

                            resp.InvNum = invoice.InvNum;
                            resp.InvOrdNum = invoice.InvOrdNum;
                            resp.QrCode = order.QrCode;
                            resp.Jikr = prethodno.Jikr;
                            resp.ErrorMessage = "The invoice was previously fiscalized";
                            resp.ErrorCode = 0;
                            resp.Fiskalized = true;

                            _logger.LogInformation($"Račun prethodno fiskalizovan postoji u evidenciji računa {order.Ikof}");
                            return resp;
                        }

                        // An earlier offline copy of the same IIC is cleared here and then updated
                        // after a successful send, so the same invoice is not sent twice.
                        if (prethodno.IsOffLine)
                        {
                            // Clearing the offline flag and JIKR on the earlier record prepares it
                            // for UpdateOffLine after a successful send.
                            prethodno.IsOffLine = false;
                            prethodno.Jikr = null;
                        }
                    }
                }

                // The label appears only in the log line and does not affect where the request
                // goes.
                var site = Settings.Demo ?? false ? "demo" : "prod";
                _logger.LogInformation($"Početak slanja računa na fiskalizaciju {invoice.IIC} sajt {site}");

                // Setup configures the client, and delivType is null for an ordinary send or
                // NOINTERNET for a late one. Any exception goes to the typed catch blocks below.
                var efiResponse = await Fiscalization.SendInvoiceAsync(invoice, _certificate, Setup, delivType, Settings.Demo ?? false);

                _logger.LogInformation($"Završeno slanja računa na fiskalizaciju {invoice.IIC} jikr: {efiResponse.FIC}");

                order.Ikof = invoice.IIC;
                order.Jikr = efiResponse.FIC;
                order.InvNum = invoice.InvNum;
                order.InvOrdNum = invoice.InvOrdNum;
                // DelivType stays null for a normal send and holds the subsequent-delivery reason
                // otherwise.
                order.DelivType = (int?)delivType;
                // The fiscalization time stored on the bill is the send time from the response
                // header, not the local clock.
                order.DatumFiskal = efiResponse.Header.SendDateTime;
                order.IsOffLine = false;

                // The success output is rebuilt from the sent payload. Date is the server send
                // time, and OrderDate is the issue time of the invoice.
                resp = new FiscalBillOutput
                {
                    Jikr = efiResponse.FIC,
                    Fiskalized = true,
                    InvNum = invoice.InvNum,
                    InvOrdNum = invoice.InvOrdNum,
                    Date = efiResponse.Header.SendDateTime,
                    OrderDate = invoice.IssueDateTime,
                    Ikof = invoice.IIC,
                    TotalPrice = invoice.TotPrice,
                    TaxAmount = invoice.TotVATAmt,
                    BusinUnitCode = invoice.BusinUnitCode,
                    TcrCode = invoice.TCRCode,
                    OperatorCode = invoice.OperatorCode,
                    ErrorCode = 0,
                    QrCode = order.QrCode,
                };

                // The earlier offline record is updated first, and then the confirmed bill is
                // stored through SaveBill, which calls Create.
                if (prethodno != null)
                {
                    await _billRepostitory.UpdateOffLine(prethodno);
                }

                await SaveBill(order);

                return resp;
            }
            catch (FaultException<FaultDetail> faultDetail)
            {
                // The numeric service code decides the path. For example, code 2 or 950 stores the
                // bill offline as SERVICE and returns that code, while code 11 becomes a
                // FiskalizacijaException carrying "11".
                int greska = faultDetail.Detail.Code;

                // Codes above 899 and code 2 are treated as non-blocking: the invoice is kept for
                // a later delivery with type SERVICE.
                if (greska > 899 || greska == 2)
                {
                    _logger.LogError(faultDetail, "Greška kod fiskalizacije NONBLOCKING (faultDetail) ");
                    // This local assignment does not affect the call below, which passes SERVICE
                    // to GetOfflineResponse directly.
                    delivType = SubseqDelivTypeSType.SERVICE;

                    resp = await GetOfflineResponse(invoice, order, delivType: SubseqDelivTypeSType.SERVICE);
                    resp.ErrorCode = greska;
                    return resp;

                }
                else
                {
                    _logger.LogError(faultDetail, "Greška kod fiskalizacije (faultDetail) ");
                    resp.Fiskalized = false;
                    resp.Ikof = null;
                    resp.ErrorCode = greska;
                    resp.ErrorMessage = faultDetail.Message;

                    // The service code goes into the exception as a string, so callers can still
                    // read it after the throw.
                    throw new FiskalizacijaException(faultDetail.Message, faultDetail, greska.ToString());
                }
            }
            catch (FaultException fex)
            {
                // A fault without a detail has its code taken from the message text. When no code
                // can be found, the result is -1 or -2, which is blocking.
                int greska = KodGreskeParsirajEx(fex.Message);

                // The same split as in the detailed fault handler. For example, a message whose
                // first segment is "<code>950</code>" parses to 950 and goes offline, while an
                // unparseable one gives -1 or -2 and throws.
                if (greska > 899 || greska == 2)
                {
                    _logger.LogError(fex, "Greška kod fiskalizacije NONBLOCKING (FaultEx)");
                    delivType = SubseqDelivTypeSType.SERVICE;

                    resp = await GetOfflineResponse(invoice, order, delivType: SubseqDelivTypeSType.SERVICE);
                    resp.ErrorCode = greska;
                    return resp;
                }
                else
                {
                    _logger.LogError(fex, "Greška kod fiskalizacije (FaultEx)");
                    resp.Fiskalized = false;
                    resp.Ikof = null;
                    resp.ErrorCode = -12;
                    resp.ErrorMessage = fex.Message;
                    throw new FiskalizacijaException(fex.Message, fex);
                }
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                _logger.LogError(cex, "Greška kod fiskalizacije Communication");
                delivType = SubseqDelivTypeSType.SERVICE;
                // GetOfflineResponse sets ErrorCode from the delivery type. It is overwritten here
                // so callers can tell a communication failure (-13) from a timeout or HTTP failure
                // (-14).
                resp = await GetOfflineResponse(invoice, order, delivType: SubseqDelivTypeSType.SERVICE);
                resp.ErrorCode = -13;
                return resp;
            }
            catch (TimeoutException tex)
            {
                _logger.LogError(tex, "Greška kod fiskalizacije TimeoutException");
                delivType = SubseqDelivTypeSType.SERVICE;
                resp = await GetOfflineResponse(invoice, order, delivType: SubseqDelivTypeSType.SERVICE);
                resp.ErrorCode = -14;
                return resp;
            }
            catch (System.Net.Http.HttpRequestException hex)
            {
                _logger.LogError(hex, "Greška kod fiskalizacije HttpRequestException");
                delivType = SubseqDelivTypeSType.SERVICE;
                resp = await GetOfflineResponse(invoice, order, delivType: SubseqDelivTypeSType.SERVICE);
                resp.ErrorCode = -14;
                return resp;
            }
            catch (Exception ex)
            {
                // Any other exception is not stored offline. The bill is recorded through
                // CreateError instead, and the output keeps Fiskalized = false with a null Ikof.
                _logger.LogError(ex, $"Greška kod fiskalizacije");
                resp.Fiskalized = false;
                resp.Ikof = null;
                resp.ErrorCode = -15;
                resp.ErrorMessage = ex.Message;

                resp.TotalPrice = invoice.TotPrice;
                resp.TaxAmount = invoice.TotVATAmt;
                order.Ikof = invoice.IIC;
                order.InvNum = invoice.InvNum;
                order.OrderNo = invoice.InvNum;
                resp.QrCode = order.QrCode;

                // If CreateError itself throws, that exception leaves FiskalizujRacun, because
                // this runs inside the catch block.
                await _billRepostitory.CreateError(order);
                return resp;
            }
        }

        /// <summary>
        /// Signs the invoice if needed, marks the bill offline with the given delivery type and
        /// stores it. ErrorCode is the negated numeric value of the delivery type, so callers can
        /// tell the reason apart from service codes.
        /// </summary>
        private async Task<FiscalBillOutput> GetOfflineResponse(InvoiceType invoice, BillDto bill, SubseqDelivTypeSType delivType)
        {
            if (string.IsNullOrWhiteSpace(invoice.IIC))
            {
                // GetOfflineResponse signs the payload itself, so the no-network and zero-total
                // paths, which come before the signing step in FiskalizujRacun, still store a bill
                // that has an IIC.
                Fiscalization.GenerateZki(invoice, Certificate);
            }
            _logger.LogInformation($"Nije moguca fiskalizacija racun u offline rezimu potpisan {invoice.IIC}");
            bill.Ikof = invoice.IIC;
            bill.InvNum = invoice.InvNum;
            bill.InvOrdNum = invoice.InvOrdNum;
            bill.DelivType = (int?)delivType;
            bill.IsOffLine = true;
            // DatumFiskal records when the bill was stored offline, since no service time exists
            // yet.
            bill.DatumFiskal = DateTime.Now.FixDate();
            // The bill is saved before the output is built. A failed save propagates to
            // FiskalizujRacun, which called this from the try block or from a catch block.
            await SaveBill(bill);
            return new FiscalBillOutput
            {
                Fiskalized = false,
                OffLine = true,
                InvNum = invoice.InvNum,
                InvOrdNum = invoice.InvOrdNum,
                Date = DateTime.Now.FixDate(),
                OrderDate = invoice.IssueDateTime,
                Ikof = invoice.IIC,
                TotalPrice = invoice.TotPrice,
                TaxAmount = invoice.TotVATAmt,
                BusinUnitCode = invoice.BusinUnitCode,
                TcrCode = invoice.TCRCode,
                OperatorCode = invoice.OperatorCode,
                ErrorCode = -(int)delivType,
                QrCode = bill.QrCode,
            };
        }

        /// <summary>
        /// Sends one ICMP echo with a fixed ASCII payload and a timeout in milliseconds. Any
        /// exception, including an unresolvable host, counts as unreachable, so the method returns
        /// false instead of throwing.
        /// </summary>
        public async Task<bool> PingNetwork(string hostNameOrAddress, int timeout = 300)
        {
            bool pingable = false;
            using (System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping())
            {
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");

                try
                {
                    System.Net.NetworkInformation.PingReply reply = await pinger.SendPingAsync(hostNameOrAddress, timeout, buffer);
                    pingable = reply.Status == System.Net.NetworkInformation.IPStatus.Success;
                }
                catch (Exception ex)
                {
                    pingable = false;
                }
            }
            return pingable;
        }

        private async Task<bool> PingGoogle()
        {
            try
            {
                // A new client with a 3-second timeout is built on each call. Only a success
                // status returns true, and any exception, timeout included, returns false.
                var http = new HttpClient
                {
                    BaseAddress = new Uri("http://google.com"),
                    Timeout = TimeSpan.FromSeconds(3),
                };
                var response = await http.GetAsync("/generate_204");
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        private async Task<bool> ProveriInternet()
        {
            try
            {
                // The network adapter check runs first, so a machine with no active adapter is
                // reported offline without any ping.
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    _logger.LogInformation("Mreža nije dostupna");
                    return false;
                }

                // A configured probe address takes priority. Otherwise the host of the production
                // service endpoint is pinged, even for demo registers.
                var adresa = _fiscalOptions.InternetProbeAddress ?? new Uri(Fiscalization.SERVICE_URL_PRODUCTION).Host;
                if ((await PingNetwork(adresa)))
                {
                    return true;
                }

                // A second ping with a longer 1000 ms timeout follows the default 300 ms one, so
                // the host can be up to two pings slow before the bill is stored offline.
                if (await PingNetwork(adresa, 1000))
                {
                    return true;
                }

                _logger.LogInformation("Internet nije dostupan");
                return false;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Internet nije dostupan greška");
                return false;
            }
        }

        public async Task SaveBill(BillDto bill)
        {
            // Both the confirmed and the offline paths use this method, and each call goes through
            // Create.
            await _billRepostitory.Create(bill);
        }


        public async Task<FiscalSettings> RegisterTcr(RegisterTcrInput input)
        {

            // Settings is replaced before LoadCertificateData because that method reads
            // Settings.Pib. The register code is unknown until the service answers.
            Settings = new FiscalSettings(input.BusinessUnitCode, "", null, input.Pib)
            {
                SoftwareCode = input.SoftwareCode,
                SoftwareMaintCode = input.SoftwareMaintCode,
                DepositDefault = input.DepositDefault,
                Kasa = input.InternalCode,
                Description = input.Description,
                Demo = input.Demo,
            };

            await LoadCertificateData(input.StampCertificate);

            // The codes come from the input. Null maintainer and software codes fall back to the
            // Settings just built, and a null internal code falls back to a fixed default.
            var tcr = Enu(input.Pib, input.BusinessUnitCode, input.SoftwareCode, input.SoftwareMaintCode, input.InternalCode);

            try
            {
                // The service assigns the register code, which is copied back into Settings before
                // the record is saved.
                var efiResponse = await Fiscalization.RegisterEnuAsync(tcr, Certificate, Setup, input.Demo ?? false);

                if (efiResponse != null)
                {
                    Settings.TcrCode = efiResponse.TCRCode;

                    // A new settings record is persisted with ValidFrom taken from the response
                    // header time. The repository's return value is the result of the method.
                    var sett = new FiscalSettings
                    {
                        TcrCode = Settings.TcrCode,
                        BusinessUnitCode = Settings.BusinessUnitCode,
                        DepositDefault = Settings.DepositDefault,
                        Description = Settings.Description,
                        Kasa = Settings.Kasa,
                        Objekat = Settings.Objekat,
                        OperaterCode = Settings.OperaterCode,
                        Pib = Settings.Pib,
                        SoftwareCode = Settings.SoftwareCode,
                        SoftwareMaintCode = Settings.SoftwareMaintCode,
                        SoftwarePrCode = Settings.SoftwarePrCode,
                        Demo = input.Demo,
                        IsNotVatPayer = input.IsNotVatPayer,
                        ValidFrom = efiResponse.Header.SendDateTime,
                    };
                    return await _fiscalSettingsRepository.Add(sett);
                }
                else
                {
                    // This exception is thrown inside the try, so the general catch below logs it
                    // and throws it again.
                    throw new FiskalizacijaException("Nema odgovora servera za ragistraciju Uredjaja");
                }
            }
            catch (System.ServiceModel.FaultException<FaultDetail> faultDetail)
            {
                // The service code is kept as the exception code, as in FiskalizujRacun.
                var code = faultDetail.Detail.Code;
                _logger.LogError(faultDetail, "Greška kod registracije Enu: ");
                throw new FiskalizacijaException(faultDetail.Message, faultDetail, code.ToString());
            }
            catch (System.ServiceModel.FaultException fex)
            {
                _logger.LogError(fex, "Greška kod registracije Enu: ");
                throw new FiskalizacijaException(fex.Message, fex);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Greška kod registracije Enu: ");
                throw ex;
            }
        }

        public async Task<FiscalSettings> DeactivateTcr(RegisterTcrInput input)
        {
            // The register must already be known for the PIB. A null or empty list, or no match on
            // business unit and internal code, throws ArgumentOutOfRangeException.
            var tcrs = await _fiscalSettingsRepository.GetByPib(input.Pib);
            if (tcrs == null) throw new ArgumentOutOfRangeException("Pib");
            if (tcrs.Count == 0) throw new ArgumentOutOfRangeException("Pib");
            // The first settings row matching business unit and internal code supplies the
            // original ValidFrom for the new record below.
            var settingsOld = tcrs.FirstOrDefault(x => x.BusinessUnitCode == input.BusinessUnitCode && x.Kasa == input.InternalCode);
            if (settingsOld == null) throw new ArgumentOutOfRangeException("Kasa");

            Settings = new FiscalSettings(input.BusinessUnitCode, "", null, input.Pib)
            {
                SoftwareCode = input.SoftwareCode,
                SoftwareMaintCode = input.SoftwareMaintCode,
                DepositDefault = input.DepositDefault,
                Kasa = input.InternalCode,
                Description = input.Description,
                Demo = input.Demo,
            };

            await LoadCertificateData(input.StampCertificate);

            var tcr = Enu(input.Pib, input.BusinessUnitCode, input.SoftwareCode, input.SoftwareMaintCode, input.InternalCode);
            // The register record is sent with an end time of now, and ValidFromSpecified = false
            // keeps the start date out of the serialized request.
            tcr.ValidTo = DateTime.Now.FixDate();
            tcr.ValidToSpecified = true;
            tcr.ValidFromSpecified = false;
            try
            {
                var efiResponse = await Fiscalization.RegisterEnuAsync(tcr, Certificate, Setup, input.Demo ?? false);

                if (efiResponse != null)
                {
                    Settings.TcrCode = efiResponse.TCRCode;
                    // Deactivation adds a new settings row that has ValidTo set and keeps the old
                    // ValidFrom, instead of changing the existing row.
                    var sett = new FiscalSettings
                    {
                        TcrCode = Settings.TcrCode,
                        BusinessUnitCode = Settings.BusinessUnitCode,
                        DepositDefault = Settings.DepositDefault,
                        Description = Settings.Description,
                        Kasa = Settings.Kasa,
                        Objekat = Settings.Objekat,
                        OperaterCode = Settings.OperaterCode,
                        Pib = Settings.Pib,
                        SoftwareCode = Settings.SoftwareCode,
                        SoftwareMaintCode = Settings.SoftwareMaintCode,
                        SoftwarePrCode = Settings.SoftwarePrCode,
                        Demo = input.Demo,
                        ValidFrom = settingsOld.ValidFrom,
                        ValidTo = tcr.ValidTo,
                    };
                    return await _fiscalSettingsRepository.Add(sett);
                }
                else
                {
                    throw new FiskalizacijaException("Nema odgovora servera za ragistraciju Uredjaja");
                }
            }
            catch (System.ServiceModel.FaultException<FaultDetail> faultDetail)
            {
                var code = faultDetail.Detail.Code;
                _logger.LogError(faultDetail, "Greška kod registracije Enu: ");
                throw new FiskalizacijaException(faultDetail.Message, faultDetail, code.ToString());
            }
            catch (System.ServiceModel.FaultException fex)
            {
                _logger.LogError(fex, "Greška kod registracije Enu: ");
                throw new FiskalizacijaException(fex.Message, fex);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Greška kod registracije Enu: ");
                throw ex;
            }
        }

        /// <summary>
        /// Looks up the certificate of the requested kind (stamp or not) first and falls back to
        /// the other kind. The file path wins over Base64, which wins over a thumbprint from the
        /// CurrentUser\My store. The loaded record is kept in _sertifikat and looked up again when
        /// the PIB or the kind asked for changes.
        /// </summary>
        public async Task LoadCertificateData(bool pecat)
        {
            // Only the repository record is cached. The X509Certificate2 is built again from its
            // source on every call, even when the record is reused.
            if (_sertifikat == null || _sertifikat.Pib != Settings.Pib || _sertifikat.Stamp != pecat)
                _sertifikat = await _certificateRepository.GetSertifikat(Settings.Pib, pecat);
            if (_sertifikat == null)
                _sertifikat = await _certificateRepository.GetSertifikat(Settings.Pib, !pecat);

            if (_sertifikat == null)
                throw new Exception("Certificate for Pib " + Settings.Pib + " does not exists");

            if (!String.IsNullOrWhiteSpace(_sertifikat.FileName) && System.IO.File.Exists(_sertifikat.FileName))
            {
                // A file path is used only when the file exists. Otherwise the Base64 content and
                // then the thumbprint are tried.
                _certificate = new X509Certificate2(_sertifikat.FileName, _sertifikat.Password);
            }
            else if (!String.IsNullOrWhiteSpace(_sertifikat.Base64))
            {
                // Base64 content is decoded and opened with the stored password. The Exportable
                // flag allows the private key to be exported from the loaded certificate.
                _certificate = new X509Certificate2(Convert.FromBase64String(_sertifikat.Base64), _sertifikat.Password, X509KeyStorageFlags.Exportable);
            }
            else if (!string.IsNullOrWhiteSpace(_sertifikat.Thumbprint))
            {
                _certificate = FindCert(_sertifikat.Thumbprint);
            }

            if (_certificate == null)
            {
                throw new Exception("Certificat za Pib " + Settings.Pib + " nije moguće otvoriti");
            }
        }

        private X509Certificate2 FindCert(string thumbprint)
        {
            // Only the current user's personal store is searched, so a certificate installed for
            // the machine is not found here.
            X509Store certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            certStore.Open(OpenFlags.ReadOnly);
            // With validOnly set to false, expired or untrusted certificates are returned too.
            // When several match, the first one is used.
            X509Certificate2Collection certCollection = certStore.Certificates.Find(
                                       X509FindType.FindByThumbprint,

                                       thumbprint,

                                       false);
            certStore.Close();
            if (certCollection.Count == 0)
            {
                Console.WriteLine("Error: No certificate found containing thumbprint ");

                return null;
            }

            return certCollection[0];
        }

        /// <summary>
        /// Extracts a numeric fault code. Either the text before the first "&lt;/code&gt;", or up
        /// to three digits after " CODE=". It returns -2 or -1 when nothing parses.
        /// </summary>
        private static int KodGreskeParsirajEx(string poruka)
        {
            if ((poruka?.Length ?? 0) > 0)
            {
                if (poruka.Contains("<code"))
                {
                    poruka = poruka.Replace("<code>", "");
                    poruka = poruka.Replace("</code>", ";");
                    poruka = poruka.Replace("<requestUUID>", "");
                    poruka = poruka.Replace("</requestUUID>", ";");
                    poruka = poruka.Replace("<responseUUID>", "");
                    poruka = poruka.Replace("</responseUUID>", ";");

                    // For example, "<code>58</code><requestUUID>x</requestUUID>" becomes "58;x;",
                    // and the first segment parses to 58. Text before the tag, as in "Fault:
                    // <code>58</code>", leaves "Fault: 58", which does not parse, so the result is
                    // -2.
                    var istr = poruka.Split(';');
                    var kodGreske = istr[0];

                    if (int.TryParse(kodGreske, out int kod)) return kod;
                    return -2;
                }
                else if (poruka.ToUpper().Contains(" CODE="))
                {
                    int pozicija = poruka.ToUpper().IndexOf(" CODE=");
                    // The marker match ignores case because of ToUpper. Exactly three characters
                    // after it are taken, so the message must have at least three characters after
                    // the marker. For example, " code=12;" takes "12;", keeps the digits "12" and
                    // returns 12.
                    var izvuceni = poruka.Substring(pozicija + 6, 3).TrimEnd();
                    var cifrestr = "";
                    for (var index = 0; index < izvuceni.Length; index++)
                    {
                        var ciferregex = new System.Text.RegularExpressions.Regex("[0-9]{1}");
                        if (ciferregex.IsMatch(izvuceni.Substring(index, 1)))
                        {
                            cifrestr += izvuceni.Substring(index, 1);
                        }
                    }

                    if (cifrestr.Length > 0)
                        if (int.TryParse(cifrestr, out int kod)) return kod;

                    return -1;

                }
            }
            return -1;
        }

        /// <summary>
        /// Builds an INITIAL deposit with the amount as given. FiskalizujDepozit calls it only for
        /// non-negative amounts.
        /// </summary>
        public CashDepositType DepositPlus(decimal amount, DateTime changeDateTime, string pib, string tcrCode)
        {
            // Adding 0.00m forces at least two decimal places in the serialized amount. The same
            // idiom appears throughout.
            amount += 0.00m;
            return new CashDepositType()
            {
                CashAmt = amount,
                ChangeDateTime = changeDateTime.FixDate(),
                IssuerTIN = pib,
                TCRCode = tcrCode,
                Operation = CashDepositOperationSType.INITIAL,
            };
        }

        public CashDepositType DepositMinus(decimal amount, DateTime changeDateTime, string pib, string tcrCode)
        {
            // The sign is dropped for the payload. For example, -50 is sent as 50.00 with
            // operation WITHDRAW.
            amount += 0.00m;
            return new CashDepositType()
            {
                CashAmt = amount > 0 ? amount : -amount,
                ChangeDateTime = changeDateTime.FixDate(),
                IssuerTIN = pib,
                TCRCode = tcrCode,
                Operation = CashDepositOperationSType.WITHDRAW,
            };
        }

        /// <summary>
        /// Builds the register record valid from today's date at midnight. Missing codes fall back
        /// to Settings.
        /// </summary>
        public TCRType Enu(
                    string pib,
                    string businessUnitCode,
                    string softwareCode, string softwareMaintainerCode,
                    string tcrInternalCode)
        {

            var sada = DateTime.Now.FixDate();
            // The start date is today at midnight, derived from the FixDate-normalised time that
            // is also logged.
            var danas = new DateTime(sada.Year, sada.Month, sada.Day);
            _logger.LogInformation($"Lokalno vreme: {sada} danas: {danas} now: {DateTime.Now}");

            return new TCRType()
            {
                BusinUnitCode = businessUnitCode,
                IssuerTIN = pib,
                MaintainerCode = softwareMaintainerCode ?? Settings.SoftwareMaintCode,
                SoftCode = softwareCode ?? Settings.SoftwareCode,

                Type = TCRSType.REGULAR,
                TypeSpecified = true,

                TCRIntID = tcrInternalCode ?? "kasa201",
                ValidFrom = danas,
                ValidFromSpecified = true,
                Value = "",
            };
        }

        /// <summary>
        /// Builds the signed-invoice payload from a bill and mutates the bill on the way: Validate
        /// fills TaxId and TotalPrice, OrderNo may be rewritten, and TaxAmount and TotalPrice are
        /// replaced by the recomputed summary values. Callers read order.Ikof, TotalPrice and
        /// TaxAmount after this call, so those side effects are part of the contract.
        /// </summary>
        public InvoiceType Invoice(BillDto blok, bool bezgotovinski)
        {
            // Validate runs first, so default TaxIds and a filled-in TotalPrice are in place
            // before the lines are grouped and totalled.
            Validate(blok);
            string invoiceNumber = null;
            // The pattern is an ordinal number without a leading zero (up to 15 digits), a slash
            // and four digits, optionally followed by a slash and a suffix of two lowercase
            // letters, three digits, two letters and three digits. It is not anchored, so a match
            // anywhere in the text counts.
            var invNumRegex = new System.Text.RegularExpressions.Regex(@"[1-9]{1}[0-9]{0,14}\/[0-9]{4}(\/[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3})?");

            if (String.IsNullOrWhiteSpace(blok.OrderNo) || blok.OrderNo.Length < 10)
            {
                blok.OrderNo = $"{blok.BusinessUnitCode}/{blok.InvOrdNum}/{blok.OrderDate.Year}/{blok.TcrCode}";
            }

            // When OrderNo holds no match, only the sent invoice number is rebuilt. blok.OrderNo
            // keeps the caller's text.
            if (!invNumRegex.IsMatch(blok.OrderNo))
            {
                invoiceNumber = $"{blok.BusinessUnitCode}/{blok.InvOrdNum}/{blok.OrderDate.Year}/{blok.TcrCode}";
            }
            else
            {
                invoiceNumber = blok.OrderNo;
            }

            // For example, business unit "ab123cd456", ordinal number 0 and register "xy789zw012"
            // give "ab123cd456/0/<year>/xy789zw012". No part of it matches, because the ordinal
            // number must start with 1 to 9, so this plain Exception is thrown.
            if (!invNumRegex.IsMatch(invoiceNumber))
            {
                throw new Exception("Neispravan broj računa");
            }

            // Lines with identical name, code, rate, tax id, unit, price and discount are merged
            // and their quantities summed, so two scans of the same product become one item. Lines
            // that differ in any key field stay separate, and lines whose quantities cancel to
            // zero are dropped further down.
            var stavkeRacuna = blok.BillLines.Select(
                g => new BillLineDto()
                {
                    ProductName = g.ProductName,
                    ProductCode = g.ProductCode,
                    TaxRate = g.TaxRate,
                    TaxId = g.TaxId,
                    UnitName = g.UnitName,
                    Price = g.Price,
                    Discount = g.Discount,
                    Quantity = g.Quantity,
                }).GroupBy(s => new { s.ProductName, s.ProductCode, s.TaxRate, s.TaxId, s.UnitName, s.Price, s.Discount }).Select(
                g => new BillLineDto()
                {
                    ProductName = g.Key.ProductName,
                    ProductCode = g.Key.ProductCode,
                    TaxRate = g.Key.TaxRate,
                    TaxId = g.Key.TaxId,
                    UnitName = g.Key.UnitName,
                    Price = g.Key.Price,
                    Discount = g.Key.Discount,
                    Quantity = g.Sum(s => s.Quantity)
                }).ToList();

            List<InvoiceItemType> artikli = new List<InvoiceItemType>();
            var poniStavke = new List<ApprovalType>();
            decimal ukupanRabat = 0;
            bool refOnly = false;
            List<PoreziRek> poreziRek;

            List<SameTaxType> osnoviZaPdv;
            decimal osnoviPdv;
            decimal ukupanPdv;
            decimal ukupno;
            // Three exclusive sources of items: summary references (each referenced IIC becomes
            // one item at rate 0), approvals (credit-note rows, no items), or ordinary bill lines.
            // Only the first non-empty source is used.
            if (blok.SumInvoiceRefs != null && blok.SumInvoiceRefs.Any())
            {
                refOnly = true;
                artikli.Clear();
                foreach (var sumInvoice in blok.SumInvoiceRefs)
                {
                    // Each reference amount is rounded to 2 places before it becomes the item
                    // price.
                    decimal cenab = decimal.Round((sumInvoice.TotalPrice) + 0.00m, 2);
                    double q = 1;
                    // The amount fields of a summary reference carry the absolute value, and the
                    // sign moves to the quantity. For example, a reference totalling -12.50
                    // becomes Q = -1 with PB = PA = 12.50.
                    if (cenab < 0) { q = -q; cenab = -cenab; }
                    var artikal = new InvoiceItemType
                    {
                        N = sumInvoice.Ikof,
                        Q = q,
                        VR = 0,
                        PB = cenab,
                        PA = cenab,
                        UPB = cenab,
                        UPA = cenab,
                        U = ".",
                        C = "ikof",
                        VRSpecified = true,
                    };
                    artikli.Add(artikal);

                }
            }
            else if (blok.BillApprovals.Any())
            {
                foreach (var approval in blok.BillApprovals)
                {
                    // Each approval row copies its amounts with at least two decimal places. These
                    // rows are grouped by VAT rate into the tax summaries further down.
                    var odobrenje = new ApprovalType
                    {
                        DiscountAmt = approval.DiscountAmt + 0.00m,
                        DiscountAmtSpecified = true,
                        TotalAmt = approval.TotalAmt + 0.00m,
                        VATAmt = approval.VATAmt + 0.00m,
                        VATRate = approval.VATRate + 0.00m,
                        VATAmtSpecified = true,
                        VATRateSpecified = true,
                    };
                    poniStavke.Add(odobrenje);
                }
            }
            else
            {
                foreach (var stavka in stavkeRacuna)
                {
                    // Gross line value, rounded to 4 places. For example, price 10, quantity 3 and
                    // discount 10 give 10 * 3 * 0.9 = 27.0000. In the net-price branch this value
                    // is recomputed further down.
                    var cenaArt = System.Math.Round(stavka.Price * stavka.Quantity * (1 - stavka.Discount / 100), 4) + 0.0000m;
                    // A null product name is sent as "Artikal".
                    var nazivArt = stavka.ProductName ?? "Artikal";

                    // Product names are cut to their first 50 characters.
                    if (nazivArt.Length > 50) nazivArt = nazivArt.Substring(0, 50);

                    decimal paus = 0;

                    if (stavka.TaxId == "N")
                    {
                        paus = 0.00m;
                    }
                    else
                    {
                        paus = stavka.TaxRate + 0.00m;
                    }

                    // This assignment overwrites the branch above, so a TaxId of "N" still gets
                    // the line's TaxRate as VR.
                    paus = stavka.TaxRate + 0.00m;
                    // Lines whose merged quantity is zero produce no item, which also protects the
                    // UPA division by Quantity below.
                    if (stavka.Quantity != 0)
                    {
                        decimal upaz = 0.0000m;
                        decimal upau = 0.0000m;
                        decimal bpbt = 0;
                        decimal upbt = 0.0000m;
                        decimal pbt = 0;
                        // With PriceWithVAT the price already includes VAT: upau is the VAT share
                        // of the gross value and upbt the net remainder. For example, gross 27.00
                        // at 21% gives upau = 27 * (1 - 1/1.21) = 4.6860 and upbt = 22.3140.
                        if (blok.PriceWithVAT)
                        {
                            // The unit net price before discount. For example, 12.10 at 21% with
                            // no discount gives 12.10 / 1.21 = 10.0000. The discount factor
                            // appears in both numerator and denominator, so apart from the inner
                            // rounding it cancels out.
                            upaz = decimal.Round((decimal.Round((stavka.Price) * (decimal.One - stavka.Discount / 100), 4) + 0.0000m) / ((decimal.One + stavka.TaxRate / 100) * (decimal.One - stavka.Discount / 100)), 4) + 0.0000m;
                            upau = decimal.Round((cenaArt) * (decimal.One - 1.0m / (1.0m + stavka.TaxRate / 100)), 4) + 0.0000m;
                            upbt = cenaArt - upau + 0.0000m;
                        }
                        else
                        {
                            // For example, price 10, quantity 3, discount 10% and rate 21% give
                            // upaz 10.0000, bpbt 9.0, discount pbt = 30 - 27 = 3, upbt 27.0000,
                            // VAT upau 5.6700 and cenaArt 32.6700.
                            upaz = decimal.Round((stavka.Price), 4, MidpointRounding.AwayFromZero) + 0.0000m;
                            bpbt = upaz * (1 - stavka.Discount / 100);
                            pbt = decimal.Round((upaz) * stavka.Quantity, 4) - decimal.Round(bpbt * stavka.Quantity, 4);
                            ukupanRabat += pbt;
                            upbt = decimal.Round(bpbt * stavka.Quantity, 4) + 0.0000m;
                            upau = decimal.Round((upbt * stavka.TaxRate / 100), 4, MidpointRounding.AwayFromZero) + 0.0000m;
                            cenaArt = decimal.Round(upbt + upau, 4, MidpointRounding.AwayFromZero);
                        }
                        // UPA is the gross line value divided by quantity, so the net example
                        // above gives 32.67 / 3 = 10.89. RR is true only for net prices, and R is
                        // sent only when a discount exists.
                        var artikal = new InvoiceItemType
                        {
                            N = nazivArt,
                            C = stavka.ProductCode ?? "0001",
                            U = stavka.UnitName ?? "kom",
                            Q = System.Math.Round(((double)stavka.Quantity), 3, MidpointRounding.AwayFromZero),
                            UPB = upaz,
                            UPA = (System.Math.Round((cenaArt / stavka.Quantity), 4) + 0.0000m),
                            R = (stavka.Discount + 0.00m),
                            RR = !blok.PriceWithVAT,
                            PB = upbt,
                            VR = (paus),
                            VA = (upau),
                            IN = false,
                            PA = (cenaArt),
                            VRSpecified = true,
                            VASpecified = true,
                            RSpecified = stavka.Discount != 0,
                            RRSpecified = true
                        };

                        // A buyer with a TIC forces the item to rate 0. Validate already rejects
                        // non-zero rates in that case, so this is a second guard.
                        if (!String.IsNullOrWhiteSpace(blok.Buyer?.TIC) && artikal.VR != 0)
                        {
                            artikal.VR = 0;
                            stavka.TaxRate = 0;
                        }

                        // Zero-rate items whose TaxId starts with a known exemption prefix (either
                        // the "0C" or the "CL" form) carry an exemption code instead of a rate.
                        // This changes how they are grouped into the tax summaries.
                        if (artikal.VR == 0)
                        {
                            // TaxId is not null-checked here. Validate fills it only for rates 0,
                            // 7 and 21, so a blank TaxId that reaches this point throws a
                            // NullReferenceException.
                            if (stavka.TaxId.StartsWith("0C44") || stavka.TaxId.StartsWith("CL44"))
                            {
                                // The 44 forms are tested before the 4 forms, because
                                // StartsWith("0C4") would also match "0C44" and give it VAT_CL4.
                                artikal.EX = ExemptFromVATSType.VAT_CL44;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if ((stavka.TaxId.StartsWith("0C3") || stavka.TaxId.StartsWith("CL3")) &&
                                !stavka.TaxId.StartsWith("0C30") && !stavka.TaxId.StartsWith("CL30"))
                            {
                                // The 3 branch excludes the 30 forms explicitly, because
                                // StartsWith("0C3") would otherwise send "0C30" to VAT_CL3 instead
                                // of VAT_CL30 further down.
                                artikal.EX = ExemptFromVATSType.VAT_CL3;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C4") || stavka.TaxId.StartsWith("CL4"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL4;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C14") || stavka.TaxId.StartsWith("CL14"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL14;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C15") || stavka.TaxId.StartsWith("CL15"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL15;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C17") || stavka.TaxId.StartsWith("CL17"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL17;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C20") || stavka.TaxId.StartsWith("CL20"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL20;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C26") || stavka.TaxId.StartsWith("CL26"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL26;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C27") || stavka.TaxId.StartsWith("CL27"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL27;
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C28") || stavka.TaxId.StartsWith("CL28"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL28; 	
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C29") || stavka.TaxId.StartsWith("CL29"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL29; 	
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                            else if (stavka.TaxId.StartsWith("0C30") || stavka.TaxId.StartsWith("CL30"))
                            {
                                artikal.EX = ExemptFromVATSType.VAT_CL30; 	
                                artikal.EXSpecified = true;
                                artikal.VRSpecified = false;
                                artikal.VASpecified = false;
                            }
                        }

                        artikli.Add(artikal);
                    }



                }
            }

            // Tax summary groups are built per VAT rate. When any item has an exemption, the
            // exemption code also becomes part of the key, so exempt and ordinary zero-rate items
            // form separate groups.
            if (poniStavke.Any())
            {
                poreziRek = poniStavke.
            GroupBy(r => new { r.VATRate }).Select(
            g => new PoreziRek(
                g.Key.VATRate,
                null,
                false,
                g.Sum(s => s.TotalAmt),
                g.Sum(s => s.VATAmt),
                g.Sum(s => s.DiscountAmt + s.ReturnAmt),
                g.Count())
             ).ToList<PoreziRek>();
            }
            else if (artikli.Any(x => x.EXSpecified))
            {
                poreziRek = artikli.
            GroupBy(r => new { r.VR, r.EX, r.EXSpecified }).Select(
            g => new PoreziRek(
                g.Key.VR,
                g.Key.EX,
                g.Key.EXSpecified,
                g.Sum(s => s.PA),
                g.Sum(s => s.VA),
                g.Sum(s => s.PB),
                g.Count())
             ).ToList<PoreziRek>();
            }
            else
            {
                poreziRek = artikli.
            GroupBy(r => new { r.VR }).Select(
            g => new PoreziRek(
                g.Key.VR,
                null,
                false,
                g.Sum(s => s.PA),
                g.Sum(s => s.VA),
                g.Sum(s => s.PB),
                g.Count())
             ).ToList<PoreziRek>();
            }

            // Each summary rounds its base and VAT to 2 places. Exempt groups drop the rate and
            // VAT fields and carry only the exemption code.
            osnoviZaPdv = new List<SameTaxType>();
            foreach (var porez in poreziRek)
            {
                // Rounding per group uses banker's rounding for VAT. For example, a group VAT of
                // 4.685 becomes 4.68 and one of 4.675 also becomes 4.68.
                SameTaxType sameTax = new SameTaxType()
                {
                    VATRate = porez.VR,
                    NumOfItems = porez.BrojStavki,
                    PriceBefVAT = System.Math.Round(porez.Osnovica, 2) + 0.00m,
                    VATAmt = System.Math.Round(porez.IznosPdv, 2, MidpointRounding.ToEven) + 0.00m,
                    VATAmtSpecified = true,
                    VATRateSpecified = true,
                };
                if (porez.EX != null)
                {
                    sameTax.ExemptFromVAT = porez.EX.Value;
                    sameTax.ExemptFromVATSpecified = true;
                    sameTax.VATRateSpecified = false;
                    sameTax.VATAmtSpecified = false;
                }
                osnoviZaPdv.Add(sameTax);
            }

            osnoviPdv = osnoviZaPdv.Sum(s => s.PriceBefVAT);
            ukupanPdv = osnoviZaPdv.Sum(s => s.VATAmt);
            osnoviPdv = System.Math.Round(osnoviPdv + 0.00m, 2, MidpointRounding.AwayFromZero);
            ukupanPdv = System.Math.Round((ukupanPdv) + 0.00m, 2, MidpointRounding.AwayFromZero);
            // For net prices, the total is built from the rounded summaries. For example, a base
            // of 27.00 plus VAT of 5.67 gives 32.67.
            ukupno = osnoviPdv + ukupanPdv;
            // For gross prices, the total is taken from the item totals, and the base is the total
            // minus VAT. This keeps base + VAT exactly equal to the invoice total after rounding.
            if (blok.PriceWithVAT)
            {
                if (artikli.Any())
                {
                    ukupno = artikli.Sum(s => s.PA);
                    ukupno = System.Math.Round(ukupno, 2);
                    osnoviPdv = ukupno - ukupanPdv;
                }
                else
                {
                    ukupno = poniStavke.Sum(s => s.TotalAmt);
                    ukupno = System.Math.Round(ukupno, 2);
                    osnoviPdv = ukupno - ukupanPdv;
                }
            }

            if (ukupno != blok.TotalPrice)
            {
                // A difference of up to 0.02 between the computed total and the caller's
                // TotalPrice on gross-price bills is absorbed by adopting the caller's total and
                // shifting the difference into the base. For example, computed 99.99 against
                // declared 100.00 gives 100.00, and the VAT is unchanged.
                if (blok.PriceWithVAT && System.Math.Abs(ukupno - blok.TotalPrice) <= 0.02m)
                {
                    ukupno = blok.TotalPrice;
                    osnoviPdv = ukupno - ukupanPdv;
                }
                // Every mismatch is logged, including one that was absorbed by the tolerance
                // branch just above.
                _logger.LogInformation($"Greška u iznosu racun: {blok.TotalPrice} stavke: {ukupno}");
            }

            // The invariant "total = base + VAT" is enforced last, so TotPrice always equals
            // TotPriceWoVAT + TotVATAmt on the sent invoice.
            if (osnoviPdv + ukupanPdv != ukupno)
            {
                ukupno = osnoviPdv + ukupanPdv;
            }

            // TaxAmount is always replaced by the computed VAT, so callers reading the bill
            // afterwards see the value that was sent.
            if (blok.TaxAmount != ukupanPdv)
            {
                blok.TaxAmount = ukupanPdv;
            }

            // The bill's TotalPrice is replaced only when it differs from the computed total by
            // more than one cent.
            if (blok.TotalPrice != ukupno)
            {
                if(Math.Abs(blok.TotalPrice - ukupno) > 0.01m)
                {
                    blok.TotalPrice = ukupno;
                }
            }

            // IssueDateTime is the OrderDate as normalised by FiskalizujRacun, and the totals are
            // the values reconciled above.
            InvoiceType invoice = new InvoiceType()
            {
                InvNum = invoiceNumber,
                InvOrdNum = blok.InvOrdNum,
                TypeOfInv = bezgotovinski ? InvoiceSType.NONCASH : InvoiceSType.CASH,
                BusinUnitCode = blok.BusinessUnitCode,
                TCRCode = blok.TcrCode,
                IssueDateTime = blok.OrderDate,
                TotPrice = ukupno,
                Seller = new SellerType()
                {
                    IDType = IDTypeSType.TIN,
                    IDNum = blok.Pib,
                    Name = blok.Seller?.Name,
                    Address = blok.Seller?.Address,
                    Town = blok.Seller?.Town,
                },
                OperatorCode = blok.OperaterCode,
                IsIssuerInVAT = true,
                IsReverseCharge = false,
                SoftCode = blok.SoftwareCode,
                TotPriceWoVAT = osnoviPdv,
                TotVATAmt = ukupanPdv,
                TotVATAmtSpecified = true,
            };

            bool isAdvance = false;
            if (blok.BillPayments != null && blok.BillPayments.Any())
            {
                // An advance payment with a non-zero amount turns the invoice into an ADVANCE
                // invoice (unless it is corrective), and its payments are reported as ACCOUNT.
                isAdvance = blok.BillPayments.Any(x => x.PaymentType == PaymentFiskMethodType.ADVANCE && x.Amount != 0);
                if (isAdvance)
                {
                    foreach (var payment in blok.BillPayments)
                    {
                        if (payment.PaymentType == PaymentFiskMethodType.ADVANCE)
                        {
                            // This changes the caller's payment objects, so the bill stored
                            // afterwards carries ACCOUNT instead of ADVANCE.
                            payment.PaymentType = PaymentFiskMethodType.ACCOUNT;
                        }
                    }
                }

                // Payments are merged per method before sending, so two card payments become one
                // method with the summed amount.
                var payments = blok.BillPayments.Select(s => new
                {
                    PaymentType = s.PaymentType,
                    Amount = s.Amount
                }).GroupBy(s => new { s.PaymentType }).Select(g => new
                {
                    PaymentType = g.Key.PaymentType,
                    Amount = g.Sum(s => s.Amount)
                }).ToList();

                // The sum runs over the original payments, not the grouped ones, but both give the
                // same total.
                decimal sumPayments = blok.BillPayments.Sum(x => x.Amount);

                // The sent payment amounts must match the invoice total. With a single method the
                // total is used directly. With several methods the whole difference is put on the
                // first method. For example, total 100, cash 60 and card 41 send cash 59 and card
                // 41.
                if (sumPayments != ukupno)
                {
                    if (payments.Count == 1)
                    {
                        // A single method always carries the invoice total, whatever amount the
                        // caller gave it. For example, total 100 with one card payment of 98 sends
                        // card 100.
                        invoice.PayMethods = payments.Select(x => new PayMethodType() { Amt = decimal.Round(ukupno + 0.00m, 2), Type = PaymentConvert(x.PaymentType) }).ToArray();
                    }
                    else
                    {
                        invoice.PayMethods = payments.Select(x => new PayMethodType() { Amt = decimal.Round(x.Amount + 0.00m, 2), Type = PaymentConvert(x.PaymentType) }).ToArray();
                        if (sumPayments > ukupno)
                            invoice.PayMethods[0].Amt -= (sumPayments - ukupno);
                        else
                            invoice.PayMethods[0].Amt += (ukupno - sumPayments);

                    }
                }
                else
                {
                    invoice.PayMethods = payments.Select(x => new PayMethodType() { Amt = decimal.Round(x.Amount + 0.00m, 2), Type = PaymentConvert(x.PaymentType) }).ToArray();
                }
            }
            else if (blok.CashInvoice)
            {
                // A bill without payments is sent as one banknote payment for cash bills, or one
                // account payment otherwise, for the full total.
                invoice.PayMethods = new[] { new PayMethodType() { Type = PaymentMethodTypeSType.BANKNOTE, Amt = ukupno } };
            }
            else
            {
                invoice.PayMethods = new[] { new PayMethodType() { Type = PaymentMethodTypeSType.ACCOUNT, Amt = ukupno } };
            }

            if (artikli.Any())
            {
                invoice.Items = artikli.ToArray();
            }
            // Approvals turn the invoice into a credit note. Each referenced IIC takes its date
            // and amount from the local bill when one exists.
            if (poniStavke.Any())
            {
                List<IICRefType> irefovi = new List<IICRefType>();
                foreach (var item in blok.IIcRefs)
                {
                    var iic = new IICRefType
                    {
                        Amount = item.Amount,
                        IIC = item.IIC,
                        IssueDateTime = item.IssueDateTime.FixDate()
                    };
                    // Each reference is looked up synchronously in the local bill store. When
                    // found, the stored date and total replace the caller's values.
                    var racun = _billRepostitory.GetBill(iic.IIC);
                    if (racun != null)
                    {
                        iic.IssueDateTime = racun.OrderDate.FixDate();
                        iic.Amount = racun.TotalPrice + 0.00m;
                    }
                    irefovi.Add(iic);
                }
                invoice.Approvals = poniStavke.ToArray();
                // Notes longer than 200 characters are cut to the first 200. The same rule applies
                // in the else branch below.
                if (!String.IsNullOrWhiteSpace(blok.Notes))
                {
                    if (blok.Notes.Length > 200)
                    {
                        invoice.Note = blok.Notes.Substring(0, 200);
                    }
                    else
                    {
                        invoice.Note = blok.Notes;
                    }
                }
                invoice.InvType = InvoiceTSType.CREDIT_NOTE;
                invoice.IICRefs = irefovi.ToArray();
            }
            else
            {
                invoice.InvType = InvoiceTSType.INVOICE;
                if (!String.IsNullOrWhiteSpace(blok.Notes))
                {
                    if (blok.Notes.Length > 200)
                    {
                        invoice.Note = blok.Notes.Substring(0, 200);
                    }
                    else
                    {
                        invoice.Note = blok.Notes;
                    }
                }
            }
            // Summary references override the invoice type set above with SUMMARY. A corrective
            // bill overrides it again below with CORRECTIVE.
            if (blok.SumInvoiceRefs != null && blok.SumInvoiceRefs.Any())
            {
                invoice.InvType = InvoiceTSType.SUMMARY;
                invoice.IICRefs = blok.SumInvoiceRefs.Select(x => new IICRefType
                {
                    IIC = x.Ikof,
                    Amount = x.TotalPrice,
                    IssueDateTime = x.IssueDateTime.FixDate()
                }).ToArray();
                refOnly = true;
            }
            if (blok.DueDate.HasValue)
            {
                // FiskalizujRacun has already reduced DueDate to a date without time.
                invoice.PayDeadline = blok.DueDate.Value;
                invoice.PayDeadlineSpecified = true;
            }

            if (blok.CorrectiveInvoice != null)
            {
                // Only ERROR_CORRECTIVE is mapped through. Every other corrective type is sent as
                // CORRECTIVE.
                invoice.InvType = InvoiceTSType.CORRECTIVE;
                var corType = CorrectiveInvTypeSType.CORRECTIVE;
                if (blok.CorrectiveInvoice.Type == CorrectiveInvoiceType.ERROR_CORRECTIVE)
                    corType = CorrectiveInvTypeSType.ERROR_CORRECTIVE;
                // The reference issue time goes through LokalnoVreme(false), the same conversion
                // FiskalizujRacun applies to UTC order dates.
                invoice.CorrectiveInv = new CorrectiveInvType
                {
                    IICRef = blok.CorrectiveInvoice.IkofRef,
                    IssueDateTime = blok.CorrectiveInvoice.IssueDateTime.LokalnoVreme(false),
                    Type = corType
                };
            }
            else if (isAdvance)
            {
                invoice.InvType = InvoiceTSType.ADVANCE;
            }

            if (!string.IsNullOrWhiteSpace(blok.TaxPeriod))
            {
                invoice.TaxPeriod = blok.TaxPeriod;
            }
            if (blok.Buyer != null)
            {
                var idType = IDTypeSType.TIN;
                // The ID type is TIN for buyers from MNE and TAX otherwise, and a "PAS" prefix
                // turns it into PASS for any country. For example, a foreign buyer with "PAS123"
                // is sent as PASS.
                if (blok.Buyer.Country != CountryCodeSType.MNE)
                    idType = IDTypeSType.TAX;
                // A buyer without an ID is sent with a placeholder ID, and a "PAS" prefix marks a
                // passport ID. The country is sent only when it is not MNE.
                if (string.IsNullOrWhiteSpace(blok.Buyer.Pib))
                    blok.Buyer.Pib = "00000000";
                if (blok.Buyer.Pib.StartsWith("PAS"))
                    idType = IDTypeSType.PASS;

                invoice.Buyer = new BuyerType
                {
                    IDType = idType,
                    IDNum = blok.Buyer.Pib,
                    Address = blok.Buyer.Address,
                    Name = blok.Buyer.Name,
                    Town = blok.Buyer.Town,
                    Country = blok.Buyer.Country,
                    TIC = blok.Buyer.TIC, //Taks ID CODE (Dip)
                };
                if (blok.Buyer?.Country != null && blok.Buyer.Country != CountryCodeSType.MNE)
                    invoice.Buyer.CountrySpecified = true;
            }

            // Tax summaries are always attached here. FiskalizujRacun clears them afterwards for
            // registers that are not VAT payers.
            invoice.SameTaxes = osnoviZaPdv.ToArray();


            return invoice;
        }

        private PaymentMethodTypeSType PaymentConvert(PaymentFiskMethodType paymentType)
        {
            // Each method maps to the same-named payload value, and an unlisted value is sent as
            // BANKNOTE.
            switch (paymentType)
            {
                case PaymentFiskMethodType.BANKNOTE:
                    return PaymentMethodTypeSType.BANKNOTE;
                case PaymentFiskMethodType.CARD:
                    return PaymentMethodTypeSType.CARD;
                case PaymentFiskMethodType.BUSINESSCARD:
                    return PaymentMethodTypeSType.BUSINESSCARD;
                case PaymentFiskMethodType.SVOUCHER:
                    return PaymentMethodTypeSType.SVOUCHER;
                case PaymentFiskMethodType.COMPANY:
                    return PaymentMethodTypeSType.COMPANY;
                case PaymentFiskMethodType.ORDER:
                    return PaymentMethodTypeSType.ORDER;
                case PaymentFiskMethodType.ADVANCE:
                    return PaymentMethodTypeSType.ADVANCE;
                case PaymentFiskMethodType.ACCOUNT:
                    return PaymentMethodTypeSType.ACCOUNT;
                case PaymentFiskMethodType.FACTORING:
                    return PaymentMethodTypeSType.FACTORING;
                case PaymentFiskMethodType.OTHER:
                    return PaymentMethodTypeSType.OTHER;
                case PaymentFiskMethodType.OTHERCASH:
                    return PaymentMethodTypeSType.OTHERCASH;
                default:
                    return PaymentMethodTypeSType.BANKNOTE;
            }
        }

        /// <summary>
        /// Splits a gross price at 4-decimal precision. For example, 12.10 at 21% gives a base of
        /// 10.0000.
        /// </summary>
        public static decimal CenaBezPDV(decimal cena, decimal stopa)
        {
            if (cena == 0)
            {
                return 0;
            }

            // The price is scaled to ten-thousandths and divided in double precision, and the base
            // is rounded to a whole number of ten-thousandths. For example, 12.10 gives 121000,
            // divided by 1.21 gives 100000, the remainder is 2.1, and 12.10 - 2.1 = 10.0000.
            double iznos = (double)cena * 10000;
            double z = (double)stopa / 100;
            double osnovica = System.Math.Round(iznos / (1 + z), 0);
            double iznosOstatak = (iznos - osnovica) / 10000;

            return System.Math.Round(cena - (decimal)iznosOstatak + 0.0000m, 4);
        }

        /// <summary>
        /// Returns the VAT share of a gross price. For example, 12.10 at 21% gives 2.1000.
        /// </summary>
        public static decimal IznosPdv(decimal cena, decimal stopa)
        {
            if (cena == 0)
            {
                return 0;
            }

            // The same scaled computation as CenaBezPDV, which returns the remainder instead. So
            // for the same inputs the two results add up to the price, up to the final 4-place
            // rounding in CenaBezPDV.
            double iznos = (double)cena * 10000;
            double z = (double)stopa / 100;
            double osnovica = System.Math.Round(iznos / (1 + z), 0);
            return ((decimal)((iznos - osnovica) / 10000)) + 0.0000m;
        }

        public async Task<BillDto> GetBill(string ikof)
        {
            var racun = await _billRepostitory.GetBillAsync(ikof);
            if (racun == null) return null;

            // The register settings and certificate must load even just to read a bill, because
            // GetSettings throws when either one is missing.
            await GetSettings(racun.TcrCode, racun.Pib, false);
            if (Settings != null)
            {

                if (Settings.Demo == true) racun.SetDemo(true);
            }

            return racun;
        }

        /// <summary>
        /// Cancels or corrects the bill supplied by the caller. The stored record is used only for
        /// existence and its ordinal number. The bill counts as cash when any payment is banknote,
        /// card, other-cash or voucher. A new number is drawn only when the caller kept the
        /// original one.
        /// </summary>
        public async Task<CancelBillOutput> StornoRacuna(BillDto bill)
        {
            if (bill == null) throw new ArgumentNullException(nameof(bill));
            // nameof(bill.Ikof) yields "Ikof" as the parameter name in the exception.
            if (string.IsNullOrWhiteSpace(bill.Ikof)) throw new ArgumentNullException(nameof(bill.Ikof));
            string ikof = bill.Ikof;
            var invOrdNum = 0;
            try
            {
                // A lookup error is reported as 3002 and a missing bill as 3001. Neither throws,
                // and both return the caller's bill unchanged.
                var postojeciRacun = await _billRepostitory.GetBillAsync(ikof);
                if (postojeciRacun == null)
                {
                    return new CancelBillOutput
                    {
                        Bill = bill,
                        Fiskalized = false,
                        Date = bill.OrderDate,
                        Ikof = bill.Ikof,
                        Jikr = bill.Jikr,
                        ErrorCode = 3001,
                        ErrorMessage = "The bill with IKOF " + bill.Ikof + " not found in local database",
                    };
                }
                invOrdNum = postojeciRacun.InvOrdNum;
            }
            catch (Exception exSql)
            {
                return new CancelBillOutput
                {
                    Bill = bill,
                    Fiskalized = false,
                    Date = bill.OrderDate,
                    Ikof = bill.Ikof,
                    Jikr = bill.Jikr,
                    ErrorCode = 3002,
                    ErrorMessage = "Error retriving bill informations from local database",
                };
            }

            // The sign is captured before the amounts are negated. It only chooses between the
            // "Storno" and "Korektivni" notes.
            var isNegative = bill.TotalPrice < 0;

            var isCashInvoice = false;
            // Banknote, card, other-cash and voucher payments make the copy a cash bill, which
            // also affects the numbering sequence and the certificate kind used in
            // FiskalizujRacun.
            if (bill.BillPayments.Any(x => x.PaymentType == PaymentFiskMethodType.BANKNOTE ||
                x.PaymentType == PaymentFiskMethodType.CARD ||
                    x.PaymentType == PaymentFiskMethodType.OTHERCASH ||
                    x.PaymentType == PaymentFiskMethodType.SVOUCHER))
            {
                isCashInvoice = true;
            }

            bill.CashInvoice = isCashInvoice;

            // The reference takes the original OrderDate before the next lines replace it with
            // now.
            bill.CorrectiveInvoice = new CorrectiveInvoiceDto
            {
                IkofRef = ikof,
                IssueDateTime = bill.OrderDate,
                Type = CorrectiveInvoiceType.CORRECTIVE,
            };
            bill.OrderStatusId = 99;

            bill.OrderDate = DateTime.Now.FixDate();

            var invOrdNumNext = 0;
            // For example, a stored number of 15 with the caller sending 15 (or 0) draws a new
            // number. If the caller sends 16, 16 is kept and invOrdNumNext stays 0.
            if (bill.InvOrdNum == 0 || bill.InvOrdNum == invOrdNum)
            {
                invOrdNumNext = await _billRepostitory.GetNextInvNo(bill.CashInvoice, bill.TcrCode, bill.BusinessUnitCode, bill.OrderDate.Year);
                bill.InvOrdNum = invOrdNumNext;
                bill.Broj = invOrdNumNext;
            }

            if (isNegative)
            {
                bill.Notes = $"Storno { bill.OrderNo}";
            }
            else
            {
                bill.Notes = $"Korektivni { bill.OrderNo}";
            }

            // When no new number was drawn, OrderNo becomes "0". Invoice then rebuilds it from
            // InvOrdNum, because it is shorter than 10 characters.
            bill.OrderNo = invOrdNumNext.ToString();

            bill.InvNum = invOrdNumNext.ToString();
            bill.ExternalId = Guid.NewGuid().ToString();

            bill.TotalPrice = -bill.TotalPrice;
            bill.TaxAmount = -bill.TaxAmount;
            bill.DiscountAmount = -bill.DiscountAmount;
            if (bill.BillLines != null)
            {
                foreach (var item in bill.BillLines)
                {
                    item.Quantity = -item.Quantity;
                }
            }

            if (bill.BillPayments != null)
            {
                foreach (var item in bill.BillPayments)
                {
                    item.Amount = -item.Amount;
                }
            }

            // IkofRefOrigin keeps the link to the original after Ikof is cleared for re-signing.
            bill.IkofRefOrigin = ikof;
            bill.Ikof = null;
            bill.Jikr = null;

            var response = await FiskalizujRacun(bill);
            
            bill.Ikof = response.Ikof;
            // Jikr is copied even when it is null. An offline or failed result carries none, so
            // the returned bill has no JIKR in that case.
            bill.Jikr = response.Jikr;
            bill.InvNum = response.InvNum;
            bill.InvOrdNum = response.InvOrdNum;
            bill.OrderDate = response.Date;

            // Account-paid bills get a document label. For example, unit X and number 7 in year
            // 2024 give "X-R0007/24".
            if (bill.BillPayments.Any(y => y.PaymentType == PaymentFiskMethodType.ACCOUNT))
            {
                bill.Dokument = $"{bill.Objekat}-R{response.InvOrdNum:0000}/{bill.OrderDate:yy}";
            }
            return new CancelBillOutput
            {
                Bill = bill,
                Fiskalized = response.Fiskalized,
                Date = response.Date,
                Ikof = response.Ikof,
                Jikr = response.Jikr,
                ErrorCode = response.ErrorCode,
                ErrorMessage = response.ErrorMessage,
            };
        }

        /// <summary>
        /// Prepares a cancellation copy without sending or saving it. Signs are flipped only when
        /// the bill is still positive, so an already negative bill stays as it is. A new number is
        /// always drawn.
        /// </summary>
        public async Task<BillDto> GetStorno(BillDto bill)
        {
            if (bill == null) throw new ArgumentNullException(nameof(bill));
            if (string.IsNullOrWhiteSpace(bill.Ikof)) throw new ArgumentNullException(nameof(bill.Ikof));
            string ikof = bill.Ikof;
            

            // An already negative bill keeps its signs below. Only positive bills are negated.
            var isNegative = bill.TotalPrice < 0;

            var isCashInvoice = false;
            if (bill.BillPayments.Any(x => x.PaymentType == PaymentFiskMethodType.BANKNOTE ||
                x.PaymentType == PaymentFiskMethodType.CARD ||
                    x.PaymentType == PaymentFiskMethodType.OTHERCASH ||
                    x.PaymentType == PaymentFiskMethodType.SVOUCHER))
            {
                isCashInvoice = true;
            }

            bill.CashInvoice = isCashInvoice;

            bill.CorrectiveInvoice = new CorrectiveInvoiceDto
            {
                IkofRef = ikof,
                IssueDateTime = bill.OrderDate,
                Type = CorrectiveInvoiceType.CORRECTIVE,
            };
            bill.OrderStatusId = 99;

            bill.OrderDate = DateTime.Now.FixDate();

            // A new number is drawn even when the caller already holds one, unlike the
            // StornoRacuna overload.
            var invOrdNumNext = await _billRepostitory.GetNextInvNo(bill.CashInvoice, bill.TcrCode, bill.BusinessUnitCode, bill.OrderDate.Year);
                bill.InvOrdNum = invOrdNumNext;
                bill.Broj = invOrdNumNext;
            

            bill.Notes = $"Storno { bill.OrderNo}";

            bill.OrderNo = invOrdNumNext.ToString();

            bill.InvNum = invOrdNumNext.ToString();
            bill.ExternalId = Guid.NewGuid().ToString();

            // Ikof is not cleared here, unlike StornoRacuna. The copy keeps the original IIC next
            // to IkofRefOrigin.
            bill.IkofRefOrigin = ikof;
            bill.Jikr = null;

            if (!isNegative)
            {
                bill.TotalPrice = -bill.TotalPrice;
                bill.TaxAmount = -bill.TaxAmount;
                bill.DiscountAmount = -bill.DiscountAmount;
                if (bill.BillLines != null)
                {
                    foreach (var item in bill.BillLines)
                    {
                        item.Quantity = -item.Quantity;
                    }
                }

                if (bill.BillPayments != null)
                {
                    foreach (var item in bill.BillPayments)
                    {
                        item.Amount = -item.Amount;
                    }
                }
            }

            return bill;
            
        }

        /// <summary>
        /// Computes the IIC for the given data with the company certificate, and sets the static
        /// demo flag as a side effect.
        /// </summary>
        public async Task<string> GenerateIkof(string pib, string tcrCode, DateTime issueDateTime, string invNum, decimal total)
        {
            await GetSettings(tcrCode, pib, false);
            var businesUnitCode = Settings.BusinessUnitCode;

            if (_sertifikat == null)
                throw new Exception("Certificate for " + pib + " does not exists");

            if (Settings == null)
                throw new Exception("Configuration for TcrCode " + tcrCode + " does not exists");
            // The static flag is set from the register settings, so later code that reads
            // Fiscalization.Demo without loaded Settings sees this register's mode.
            Fiscalization.Demo = Settings.Demo ?? false;

            // The IIC is computed from the certificate, PIB, issue time, invoice number, the
            // register's business unit, register code, software code and total. The business unit
            // and software code come from Settings, not from the caller.
            return Fiscalization.GenerateIkof(Certificate, pib, issueDateTime, invNum, businesUnitCode, tcrCode,
                Settings.SoftwareCode, total);
        }
    }
}
