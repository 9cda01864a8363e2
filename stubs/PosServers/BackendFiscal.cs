// Stand-in for the app's backend: fiscalization of bills and deposits through the project's own FiskalizacijaService and the EFI stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataModel.DTO.Apis;
using DataModel.Enums;
using Fiskalizacija.Data;
using Fiskalizacija.Efi;
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace PosServers
{
    public static partial class Servers
    {
        /// <summary>
        /// The service of one company, with the registers and bills the backend holds. Every register
        /// goes to the EFI stand-in: a demo one too, whose address the service would otherwise fix.
        /// </summary>
        static (FiskalizacijaService, BillRepostitory) FiscalServiceFor(string pib, string tenantId)
        {
            var company = CompanyOf(pib);
            if (company == null || company.TenantId != tenantId) throw new InvalidOperationException($"PIB {pib} is not a company of this subscription");
            Fiscalization.SERVICE_URL_PRODUCTION = _efiUrl;
            var settings = new FiscalSettingsRepository();
            settings.SaveSetting(_bd.Registers.Where(x => x.Pib == pib).Select(x => new FiscalSettings(x.BusinessUnitCode, x.OperaterCode, x.TcrCode, x.Pib)
            {
                SoftwareCode = x.SoftwareCode, SoftwareMaintCode = x.SoftwareMaintCode, SoftwarePrCode = x.SoftwarePrCode, Kasa = x.Kasa,
                Description = x.Description, DepositDefault = x.DepositDefault, IsNotVatPayer = x.IsNotVatPayer, Demo = false,
            }).ToList());
            var certificates = new CertificateRepository();
            certificates.SaveCertificates(new List<Sertifikat> { new Sertifikat { Pib = pib, Stamp = company.Certificate.Stamp, Base64 = company.Certificate.Base64, Password = company.Certificate.Password, Thumbprint = company.Certificate.Thumbprint } });
            var bills = new BillRepostitory(null);
            foreach (var bill in _bd.Bills.Where(x => x.Pib == pib)) bills.Create(bill).Wait();
            var service = new FiskalizacijaService(NullLogger<FiskalizacijaService>.Instance, settings, certificates, bills, new DepositRepostitory(),
                new CompanySellers(), Options.Create(new FiscalOptions()));
            return (service, bills);
        }

        static (int, object) FiskalizujRacun(BillDto bill, string tenantId)
        {
            try
            {
                var (service, bills) = FiscalServiceFor(bill.Pib, tenantId);
                var output = service.FiskalizujRacun(bill).GetAwaiter().GetResult();
                if (_bd.Registers.Any(x => x.Pib == bill.Pib && x.TcrCode == bill.TcrCode && x.Demo == true))
                    output.QrCode = output.QrCode?.Replace(Fiscalization.QR_URL_PRODUCTION, Fiscalization.QR_URL_TEST);
                var year = (output.OrderDate ?? output.Date).Year;
                var stored = bills.GetBills(bill.Pib, bill.TcrCode, year).Result.ToList();
                _bd.Bills.RemoveAll(x => x.Pib == bill.Pib && stored.Any(s => s.Ikof == x.Ikof));
                _bd.Bills.AddRange(stored);
                BackendSave();
                return (200, output);
            }
            catch (Exception ex)
            {
                return AbpError(400, ex.Message);
            }
        }

        static (int, object) FiskalizujDepozit(DepositDto deposit, string tenantId)
        {
            try
            {
                var (service, _) = FiscalServiceFor(deposit.Pib, tenantId);
                var amount = deposit.Operation == CashDepositOperationType.WITHDRAW ? -Math.Abs(deposit.Amount) : Math.Abs(deposit.Amount);
                var output = service.FiskalizujDepozit(new CashDepositDto { Id = deposit.Id, Pib = deposit.Pib, TCRCode = deposit.TCRCode, ChangeDateTime = deposit.ChangeDateTime, Amount = amount })
                    .GetAwaiter().GetResult();
                deposit.FCDC = output.FCDC;
                deposit.ChangeDateTime = output.ChangeDateTime;
                _bd.FiscalDeposits.Add(deposit);
                BackendSave();
                return (200, new FiskalizacijaDepozitResponse { ChangeDateTime = output.ChangeDateTime, FCDC = output.FCDC });
            }
            catch (Exception ex)
            {
                return AbpError(400, ex.Message);
            }
        }

        /// <summary>The seller of a bill that names none: the company of its PIB.</summary>
        class CompanySellers : ISellerRepository
        {
            public Task<SellerDto> Add(SellerDto seller) => Task.FromResult(seller);

            public Task<SellerDto> Get(string pib) => Task.FromResult(GetAll(pib).Result.FirstOrDefault());

            public Task<IEnumerable<SellerDto>> GetAll(string pib = null) => Task.FromResult(_bd.Companies.Where(x => pib == null || x.Store.TaxNumber == pib)
                .Select(x => new SellerDto { Pib = x.Store.TaxNumber, Name = x.Store.CompanyName, Address = x.Store.CompanyAddress, Town = x.Store.CompanyTown }).ToList().AsEnumerable());
        }
    }
}
