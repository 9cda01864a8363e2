/*
 * Builds fiscal bills from stored orders and sends them through the fiscalization service to
 * register sales, to cancel them (storno) and to register cash deposits, then writes the results
 * back to storage. An order, loaded by id or passed in, goes through GetBill, which adjusts its
 * date, classifies its payments, picks an invoice number and maps lines, payments and buyer into a
 * BillDto. The private FiskalizujAsync then sends the bill unless it already has a Jikr, and
 * ObradiOdgovor copies the answer's codes, number, date and totals back onto the order and saves
 * it. Store settings are cached in a field: they are loaded from the settings service on first
 * need, or supplied through InitSettings. GetBill and GenerateIkofAsync depend on them. A
 * successful storno flags the original order and saves the returned bill as a new order with its
 * own lines and payments.
 */
using AutoMapper;
using DataModel;
using DataModel.DTO.Apis;
using DataModel.Enums;
using Fiskalizacija;
using Fiskalizacija.Efi;
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    public class FiskalizacijaManager : IFiskalizacijaManager
    {
        public ISettingsService _settingsService { get; }
        private readonly IOrderService _orderService;
        private readonly IOrderDetailService _orderDetailService;
        private readonly IOrderPaymentService _orderPaymentService;
        private readonly IFiskalizacijaService _fiskalizacijaService;
        private readonly ICustomerService _customerService;
        private readonly IDepositService _depositService;
        public IGuidGenerator GuidGenerator { get; }
        public IMapper Mapper { get; }

        /// <summary>
        /// Cached store settings, null until LoadSettings or InitSettings sets them; once set they
        /// are never reloaded, so this instance does not see later changes to the stored setting
        /// row.
        /// </summary>
        private DataModel.StoreSettings StoreSettings;

        public FiskalizacijaManager(ISettingsService settingsService, IOrderService orderService, IOrderDetailService orderDetailService, IOrderPaymentService orderPaymentService, IFiskalizacijaService fiskalizacijaService, ICustomerService customerService, IDepositService depositService, IGuidGenerator guidGenerator, IMapper mapper)
        {
            _settingsService = settingsService;
            _orderService = orderService;
            _orderDetailService = orderDetailService;
            _orderPaymentService = orderPaymentService;
            _fiskalizacijaService = fiskalizacijaService;
            _customerService = customerService;
            _depositService = depositService;
            GuidGenerator = guidGenerator;
            Mapper = mapper;
        }

        /// <summary>
        /// Reads the setting whose type is StoreSetting and deserializes its Data JSON into the
        /// cached StoreSettings.
        /// </summary>
        private async Task LoadSettings()
        {
            var settings = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            // This throws if no StoreSetting row exists, because settings would be null.
            StoreSettings = JsonConvert.DeserializeObject<DataModel.StoreSettings>(settings.Data);
        }

        /// <summary>
        /// A null bill is answered with Fiskalized false and code -200 instead of an exception; any
        /// other bill without a Jikr is forwarded to the fiscalization service.
        /// </summary>
        private async Task<FiscalBillOutput> FiskalizujAsync(BillDto bill)
        {
            if (bill == null)
            {
                return new FiscalBillOutput
                {
                    Fiskalized = false,
                    ErrorCode = -200,
                    ErrorMessage = "Račun ne postoji"
                };
            }
            // A bill that already has a Jikr is not sent again. It is reported as fiscalized with
            // code -100, so callers must check ErrorCode to tell this apart from a new
            // registration; the stored order is left as it is.
            if (!string.IsNullOrEmpty(bill.Jikr))
            {
                return new FiscalBillOutput
                {
                    Fiskalized = true,
                    Jikr = bill.Jikr,
                    Ikof = bill.Ikof,
                    Date = bill.OrderDate,
                    InvNum = bill.OrderNo,
                    ErrorCode = -100,
                    ErrorMessage = "Račun je već ranije fiskalizovan"
                };
            }
            // The catch only rethrows, so an exception from the service reaches the caller
            // unchanged.
            try
            {
                return await _fiskalizacijaService.Fiskalizuj(bill);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// GetAsync yields an Order, so this call binds to the Order overload and the answer is
        /// written back to storage; a missing order ends as the -200 result, and nothing is saved.
        /// </summary>
        public async Task<FiscalBillOutput> FiskalizujAsync(string id)
        {
            var bill = await _orderService.GetAsync(id);
            return await FiskalizujAsync(bill);
        }

        /// <summary>
        /// GetBill may reset the order's OrderDate in memory before sending. A null order gives a
        /// null bill and the -200 answer, which ObradiOdgovor ignores because it is not fiscalized.
        /// </summary>
        public async Task<FiscalBillOutput> FiskalizujAsync(Order order)
        {
            var bill = await GetBill(order);
            var odgovor = await FiskalizujAsync(bill);
            // ObradiOdgovor leaves the order as stored for the -100 case, whose answer carries no
            // number or totals.
            await ObradiOdgovor(bill, odgovor, order);
            return odgovor;
        }

        public async Task<Order> StornoAsync(string id)
        {
            var order = await _orderService.GetAsync(id);
            return await StornoAsync(order);
        }

        /// <summary>
        /// On success the original order is flagged Stornirano with the note "Storniran" and saved,
        /// and the bill returned by the service is stored as a new order, which is returned. On
        /// failure the original order is returned without being saved.
        /// </summary>
        public async Task<Order> StornoAsync(Order order)
        {
            var bill = await GetBill(order);
            var responce = await _fiskalizacijaService.Storno(bill);
            if (responce.Fiskalized)
            {
                // The returned bill is marked void before conversion so that the new order's
                // Stornirano flag comes out true.
                responce.Bill.IsVoid = true;
                order.Stornirano = true;
                order.Notes = "Storniran";
                await _orderService.UpdateOrderWithDetails(order);
                return await CreateOrderFromBill(responce.Bill, responce.Date);
            }
            return order;
        }

        /// <summary>
        /// Maps a bill into a new Order with freshly generated keys. The bill number goes into Broj
        /// for cash bills and into BrojNoCash otherwise, and the discount type is always recorded
        /// as Percentage.
        /// </summary>
        private async Task<Order> CreateOrderFromBill(BillDto bill, DateTime dateFiscalized)
        {
            var order = new Order { Id = Generator.GenerateKey() };
            order.Broj = bill.CashInvoice ? bill.Broj : 0;
            order.BrojNoCash = bill.CashInvoice ? 0 : bill.Broj;
            order.BusinessUnitCode = bill.BusinessUnitCode;
            order.OperaterCode = bill.OperaterCode;
            order.TcrCode = bill.TcrCode;
            order.Pib = bill.Pib;
            order.Cash = bill.CashInvoice;
            order.OrderDate = DateTimeHelpers.GetDate(bill.OrderDate);
            order.Discount = (float)bill.DiscountAmount;
            order.Ikof = bill.Ikof;
            order.Jikr = bill.Jikr;
            order.Notes = bill.Notes;
            order.OrderNumber = bill.OrderNo;
            order.TaxAmount = (float)bill.TaxAmount;
            order.TotalPrice = (float)bill.TotalPrice;
            order.DiscountType = (int)TypeOfTotalDiscount.Percentage;
            order.Stornirano = bill.IsVoid;
            order.IsCorrective = bill.CorrectiveInvoice != null;
            order.IsOffLine = bill.IsOffLine;
            order.IsOrder = false;
            order.TableNo = bill.TableNo;
            order.DateFiscalized = DateTimeHelpers.GetDate(dateFiscalized);

            var orderDetails = new List<OrderDetail>();
            var orderPayments = new List<OrderPayment>();
            // Each bill line becomes an OrderDetail. Product and Unit are attached as stub objects
            // carrying only their Id, and only when that id is not blank.
            foreach (var item in bill.BillLines)
            {
                var orderDetail = new OrderDetail
                {
                    Id = Generator.GenerateKey(),
                    OrderId = order.Id,
                    Quantity = (float)item.Quantity,
                    Price = (float)item.Price,
                    TaxId = item.TaxId,
                    TaxRate = (float)item.TaxRate,
                    UnitId = item.UnitId,
                    Discount = (float)item.Discount
                };

                if (!string.IsNullOrWhiteSpace(item.ProductId))
                {
                    orderDetail.ProductId = item.ProductId;
                    orderDetail.Product = new Product { Id = item.ProductId };
                }
                if (!string.IsNullOrWhiteSpace(item.UnitId))
                {
                    orderDetail.Unit = new Unit { Id = item.UnitId };
                }
                orderDetails.Add(orderDetail);
            }

            order.OrderDetails = orderDetails;
            foreach (var item in bill.BillPayments)
            {
                var orderPayment = new OrderPayment
                {
                    Id = Generator.GenerateKey(),
                    OrderId = order.Id,
                    Amount = (float)item.Amount,
                    PaymentType = (int)item.PaymentType,
                };
                orderPayments.Add(orderPayment);
            }
            order.OrderPayments = orderPayments;

            // The loop overwrites cashInvoice on each payment, so the last payment decides Cash,
            // while isFaktura and isOrder become true if any payment is ACCOUNT or ORDER. Example:
            // [BANKNOTE, ACCOUNT] gives cash false and faktura true; [ACCOUNT, CARD] gives cash
            // true and faktura true; no payments leaves cash true. This replaces the Cash value
            // set from bill.CashInvoice above.
            bool cashInvoice = true;
            bool isFaktura = false;
            bool isOrder = false;
            foreach (var item in bill.BillPayments)
            {
                var tipPlacanja = (PaymentMethodType)item.PaymentType;
                if (tipPlacanja == PaymentMethodType.BANKNOTE || tipPlacanja == PaymentMethodType.OTHER_CASH || tipPlacanja == PaymentMethodType.SVOUCHER || tipPlacanja == PaymentMethodType.CARD)
                {
                    cashInvoice = true;
                }
                else
                {
                    cashInvoice = false;
                    if (tipPlacanja == PaymentMethodType.ACCOUNT)
                    {
                        isFaktura = true;
                    }
                    if (tipPlacanja == PaymentMethodType.ORDER)
                    {
                        isOrder = true;
                    }
                }
            }
            order.Cash = cashInvoice;
            order.IsOrder = isOrder;
            order.IsOffLine = bill.IsOffLine;


            // The customer is looked up by the buyer's tax number. If no customer is found, the
            // order is saved without one.
            if (isFaktura && bill.Buyer != null)
            {
                var customer = await _customerService.GetCustomerAsync(x => x.TaxNumber == bill.Buyer.Pib);
                if (customer != null)
                {
                    order.CustomerId = customer.Id;
                    order.Customer = customer;
                }
            }

            // The order is saved first, then its details and payments, then updated together with
            // them. It is reloaded by id so the caller gets the stored form.
            await _orderService.SaveOrderAsync(order);
            await _orderDetailService.SaveOrderDetailAsync(order.OrderDetails);
            await _orderPaymentService.SaveOrderPaymentsAsync(order.OrderPayments);
            await _orderService.UpdateOrderWithDetails(order);
            return await _orderService.GetAsync(order.Id);
        }

        /// <summary>
        /// Settings are loaded before the order is fetched; an unknown id yields a null bill from
        /// the Order overload.
        /// </summary>
        public async Task<BillDto> GetBill(string id)
        {
            if (StoreSettings == null)
            {
                await LoadSettings();
            }
            var racun = await _orderService.GetAsync(id);
            return await GetBill(racun);
        }

        public async Task<BillDto> GetBill(Order racun)
        {
            if (racun == null)
                return null;
            if (StoreSettings == null)
            {
                await LoadSettings();
            }
            // datum is the current local time passed through FixDate; the checks below replace the
            // order's date with the current time in memory only, and the change persists only if a
            // caller later saves the order.
            var datum = DateTime.UtcNow.ToLocalTime().FixDate();

            // Example: an order from last year is redated to now. An order stamped exactly at
            // midnight is treated as having no time and is also redated.
            if (datum.Year != racun.OrderDateValue.Year)
            {
                racun.OrderDate = DateTimeHelpers.GetDate(datum);
            }

            if (racun.OrderDateValue.Hour == 0 && racun.OrderDateValue.Minute == 0 && racun.OrderDateValue.Second == 0)
            {
                racun.OrderDate = DateTimeHelpers.GetDate(datum);
            }
            // An order without an Ikof, meaning it has not been fiscalized yet, and dated on
            // today's month and day gets a fresh timestamp, taken from DateTime.Now rather than
            // datum.
            if (string.IsNullOrWhiteSpace(racun.Ikof) && racun.OrderDateValue.Month == datum.Month && racun.OrderDateValue.Day == datum.Day)
            {
                racun.OrderDate = DateTimeHelpers.GetDate(DateTime.Now.FixDate());
            }


            bool cashInvoice = true;
            bool isFaktura = false;

            var billLines = new List<BillLineDto>();
            var billPayments = new List<BillPaymentDto>();

            // Same last-payment-wins cash rule as in CreateOrderFromBill; isFaktura is set if any
            // payment is ACCOUNT. Payment types are cast between the enums by their numeric value.
            foreach (var item in racun.OrderPayments)
            {
                var tipPlacanja = (PaymentMethodType)item.PaymentType;
                if (tipPlacanja == PaymentMethodType.BANKNOTE || tipPlacanja == PaymentMethodType.OTHER_CASH || tipPlacanja == PaymentMethodType.SVOUCHER || tipPlacanja == PaymentMethodType.CARD)
                {
                    cashInvoice = true;
                }
                else
                {
                    cashInvoice = false;
                    if (tipPlacanja == PaymentMethodType.ACCOUNT)
                    {
                        isFaktura = true;
                    }
                }

                BillPaymentDto billPayment = new BillPaymentDto
                {
                    Amount = (decimal)item.Amount,
                    OrderId = item.OrderId,
                    PaymentType = (PaymentFiskMethodType)item.PaymentType

                };
                billPayments.Add(billPayment);
            }
            // The next number is always queried per cash flag, TCR, business unit and year. Once
            // either stored number is positive, Broj is used for cash bills and BrojNoCash for
            // non-cash bills, and the queried number is discarded.
            var brojRacuna = await _orderService.GetNextBroj(cashInvoice, racun.TcrCode, racun.BusinessUnitCode, racun.OrderDateValue.Year);
            if (racun.Broj>0 || racun.BrojNoCash>0)
            {
                brojRacuna = cashInvoice ? racun.Broj : racun.BrojNoCash; 
            }

            // Totals are rounded to 2 decimals. Pib falls back to the store's tax number, and the
            // demo setting selects the software code. Broj carries the stored cash number, while
            // InvOrdNum carries the number chosen above.
            BillDto bill = new BillDto()
            {
                Id = racun.Id,
                Broj = racun.Broj,
                InvOrdNum = brojRacuna,
                CashInvoice = cashInvoice,
                PriceWithVAT = true,
                Dokument = racun.OrderNumber,
                OrderDate = racun.OrderDateValue,
                TotalPrice = decimal.Round((decimal)racun.TotalPrice,2),
                DiscountAmount = decimal.Round((decimal)racun.Discount,2),
                TaxAmount = decimal.Round((decimal)racun.TaxAmount,2),
                BusinessUnitCode = racun.BusinessUnitCode,
                TcrCode = racun.TcrCode,
                Objekat = StoreSettings.InternalCode,
                OperaterCode = racun.OperaterCode,
                SoftwareCode = !StoreSettings.Demo ? FiskalKonstante.SoftwareCode : FiskalKonstante.SoftwareCodeDemo,
                Pib = !string.IsNullOrWhiteSpace(racun.Pib) ? racun.Pib : StoreSettings.TaxNumber,
                Ikof = racun.Ikof,
                Jikr = racun.Jikr,
                TableNo = racun.TableNo,
                Notes = racun.Notes,
                OrderNo = racun.OrderNumber
            };
            // A buyer is attached only when some payment is ACCOUNT and the order's Customer is
            // loaded, and only then is CashInvoice forced to false. The country is always MNE.
            if (isFaktura)
            {
                if (racun.Customer != null)
                {
                    BuyerDto kupac = new BuyerDto()
                    {
                        Pib = racun.Customer.TaxNumber,
                        Address = racun.Customer.Address,
                        Country = CountryCodeSType.MNE,
                        Name = racun.Customer.Name,
                        Town = racun.Customer.Town,
                    };
                    bill.Buyer = kupac;

                    bill.PriceWithVAT = true;
                    bill.CashInvoice = false;
                }
            }

            // ProductCode and ProductName are null when the detail's Product is not loaded.
            foreach (var item in racun.OrderDetails)
            {
                var stavka = new BillLineDto
                {
                    OrderId = item.OrderId,
                    ProductId = item.ProductId,
                    ProductCode = item.Product?.Code,
                    ProductName = item.Product?.Name,
                    Quantity = (decimal)item.Quantity,
                    Price = (decimal)item.Price,
                    Discount = (decimal)item.Discount,
                    TaxId = item.TaxId,
                    TaxRate = (decimal)item.TaxRate,
                    UnitId = item.UnitId,
                };
                billLines.Add(stavka);
            }
            bill.BillPayments = billPayments;
            bill.BillLines = billLines;
            // The seller always comes from Settings.DefaultSeller, not from the store settings.
            bill.Seller = Settings.DefaultSeller;
            return bill;
        }

        /// <summary>
        /// Nothing is saved for a null answer or an unfiscalized one. Otherwise the answer's codes,
        /// fiscal date, order date, totals and invoice number overwrite the order, which is then
        /// saved.
        /// </summary>
        private async Task ObradiOdgovor(BillDto bill, FiscalBillOutput odgovor, Order order)
        {
            if (odgovor != null)
            {
                if (odgovor.Fiskalized && odgovor.ErrorCode != -100)
                {
                    var brojFakture = "";
                    if (!bill.CashInvoice)
                    {
                        // Non-cash invoice number: with Objekat "P1" and InvOrdNum 7 it reads
                        // "P1-R0007/" followed by the two-digit year of the bill date; it is then
                        // prefixed to the answer's InvNum and also written into the order's Notes.
                        brojFakture = $"{bill.Objekat}-R{odgovor.InvOrdNum:0000}/{bill.OrderDate:yy}";
                        odgovor.InvNum = brojFakture + "/" + odgovor.InvNum;
                    }
                    var orderDate = bill.OrderDate.FixDate();
                    order.Ikof = odgovor.Ikof;
                    order.Jikr = odgovor.Jikr;
                    // An answer without a Jikr marks the order as off-line.
                    order.IsOffLine = string.IsNullOrWhiteSpace(odgovor.Jikr);
                    order.DateFiscalized = DateTimeHelpers.GetDate(odgovor.Date);
                    // The answer's OrderDate is preferred; otherwise the bill's date is used.
                    order.OrderDate = DateTimeHelpers.GetDate(odgovor.OrderDate != null ? odgovor.OrderDate.Value.FixDate() : orderDate);
                    order.TotalPrice = (float)odgovor.TotalPrice;
                    order.TaxAmount = (float)odgovor.TaxAmount;
                    order.Broj = bill.CashInvoice ? odgovor.InvOrdNum : 0;
                    order.BrojNoCash = !bill.CashInvoice ? odgovor.InvOrdNum : 0;
                    if(!bill.CashInvoice)order.Notes = brojFakture;
                    await _orderService.UpdateOrderWithDetails(order);
                }
            }
        }
        /// <summary>
        /// Supplies the settings directly, so LoadSettings is skipped as long as they are not null.
        /// </summary>
        public void InitSettings(DataModel.StoreSettings storeSettings)
        {
            StoreSettings = storeSettings;
        }

        /// <summary>
        /// A null answer from the service returns null and saves nothing. Otherwise a Deposit with
        /// a new GUID id is saved, holding the answer's change time and its FCDC value in
        /// Description.
        /// </summary>
        public async Task<Deposit> FiskalizujDepozitAsync(DataModel.DTO.Apis.DepositDto depositDto)
        {
            var odgovor = await _fiskalizacijaService.FiskalizujDepozit(depositDto);
            if (odgovor != null)
            {
                var depozit = new Deposit() { Id = GuidGenerator.Create().ToString(), CashAmt = depositDto.Amount, Pib = depositDto.Pib, ChangeDateTime = odgovor.ChangeDateTime, Operation = depositDto.Operation, TCRCode = depositDto.TCRCode, Description = odgovor.FCDC };
                await _depositService.SaveDepositAsync(depozit);
                return depozit;
            }
            return null;
        }

        /// <summary>
        /// The returned business unit and TCR codes come from the store settings, not from any
        /// order, so they identify this device's register.
        /// </summary>
        public async Task<(string,string,string)> GenerateIkofAsync(DateTime issueDateTime,string invNum,decimal total)
        {
            // The Ikof is computed from the store's tax number and TCR code, not from any order.
            if(StoreSettings==null)await LoadSettings();
            var ikof = await _fiskalizacijaService.GenerateIkof(StoreSettings.TaxNumber, StoreSettings.TcrCode, issueDateTime, invNum, total); 
            return(ikof, StoreSettings.BusinessUnitCode, StoreSettings.TcrCode);

        }
    }
}
