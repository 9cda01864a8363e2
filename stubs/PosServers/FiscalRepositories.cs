// The backend stand-in's own fiscal repositories, kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fiskalizacija.Data;
using Fiskalizacija.Models;

namespace PosServers
{
    /// <summary>
    /// Kept in memory for the life of the process.
    /// </summary>
    public class FiscalSettingsRepository : IFiscalSettingsRepository
    {
        private List<FiscalSettings> _settings = new List<FiscalSettings>();

        public Task<FiscalSettings> Add(FiscalSettings setting)
        {
            _settings.RemoveAll(x => x.Pib == setting.Pib && x.TcrCode == setting.TcrCode);
            _settings.Add(setting);
            return Task.FromResult(setting);
        }

        public Task<List<FiscalSettings>> GetSettings() => GetSettings(null);

        public Task<List<FiscalSettings>> GetSettings(string pib = null) =>
            Task.FromResult(_settings.Where(x => pib == null || x.Pib == pib).ToList());

        public void SaveSetting(List<FiscalSettings> settings) => _settings = settings.ToList();

        public Task<List<FiscalSettings>> GetByPib(string pib) => GetSettings(pib);

        public Task<FiscalSettings> GetByTcr(string pib, string tcr) =>
            Task.FromResult(_settings.FirstOrDefault(x => x.Pib == pib && x.TcrCode == tcr));

        public Task RemoveTcr(string tcr)
        {
            _settings.RemoveAll(x => x.TcrCode == tcr);
            return Task.CompletedTask;
        }

        public Task RemoveTcr(string pib, string tcr)
        {
            _settings.RemoveAll(x => x.Pib == pib && x.TcrCode == tcr);
            return Task.CompletedTask;
        }
    }

    public class CertificateRepository : ICertificateRepository
    {
        private List<Sertifikat> _sertifikati = new List<Sertifikat>();

        public Task<Sertifikat> Add(Sertifikat sertifikat)
        {
            _sertifikati.RemoveAll(x => x.Pib == sertifikat.Pib && x.Stamp == sertifikat.Stamp);
            _sertifikati.Add(sertifikat);
            return Task.FromResult(sertifikat);
        }

        public Task<List<Sertifikat>> GetCertifikates() => Task.FromResult(_sertifikati.ToList());

        public void SaveCertificates(List<Sertifikat> sertifikats) => _sertifikati = sertifikats.ToList();

        public Task<Sertifikat> GetSertifikat(string pib, bool stamp) =>
            Task.FromResult(_sertifikati.FirstOrDefault(x => x.Pib == pib && x.Stamp == stamp));
    }

    public class BillRepostitory : IBillRepostitory
    {
        private readonly List<BillDto> _racuni = new List<BillDto>();
        private readonly List<BillDto> _greske = new List<BillDto>();

        /// <summary>
        /// The bills stay in memory; the name of a store is not used.
        /// </summary>
        public BillRepostitory(string baza)
        {
        }

        public Task Create(BillDto bill)
        {
            _racuni.RemoveAll(x => x.Ikof == bill.Ikof);
            _racuni.Add(bill);
            return Task.CompletedTask;
        }

        public Task CreateError(BillDto bill)
        {
            _greske.Add(bill);
            return Task.CompletedTask;
        }

        public void CreateTableFiscalLog()
        {
        }

        public BillDto GetBill(string ikof) => _racuni.LastOrDefault(x => x.Ikof == ikof);

        public Task<BillDto> GetBillAsync(string ikof) => Task.FromResult(GetBill(ikof));

        public Task<IEnumerable<BillDto>> GetBills(string pib, string tcrCode, int year) =>
            Najdi(x => x.Pib == pib && x.TcrCode == tcrCode && x.OrderDate.Year == year);

        public Task<IEnumerable<BillDto>> GetBillsForDay(string pib, string tcrCode, DateTime datum) =>
            Najdi(x => x.Pib == pib && x.TcrCode == tcrCode && x.OrderDate.Date == datum.Date);

        public Task<IEnumerable<BillDto>> GetBillsForMonth(string pib, string tcrCode, int year, int month) =>
            Najdi(x => x.Pib == pib && x.TcrCode == tcrCode && x.OrderDate.Year == year && x.OrderDate.Month == month);

        public Task<IEnumerable<BillDto>> GetOffLineBillsForDay(string pib, string tcrCode, DateTime datum) =>
            Najdi(x => x.Pib == pib && x.TcrCode == tcrCode && x.OrderDate.Date == datum.Date && x.IsOffLine);

        public Task<int> GetNextInvNo(bool cash, string tcrCode, string businessUnitCode, int year)
        {
            var brojevi = _racuni.Where(x => x.CashInvoice == cash && x.TcrCode == tcrCode && x.BusinessUnitCode == businessUnitCode && x.OrderDate.Year == year)
                .Select(x => x.InvOrdNum);
            return Task.FromResult(brojevi.DefaultIfEmpty(0).Max() + 1);
        }

        public Task<bool> IkofExists(string ikof) => Task.FromResult(_racuni.Any(x => x.Ikof == ikof));

        public Task UpdateOffLine(BillDto bill)
        {
            var racun = GetBill(bill.Ikof);
            if (racun != null) racun.IsOffLine = bill.IsOffLine;
            return Task.CompletedTask;
        }

        private Task<IEnumerable<BillDto>> Najdi(Func<BillDto, bool> uslov) => Task.FromResult(_racuni.Where(uslov).ToList().AsEnumerable());
    }

    public class DepositRepostitory : IDepositRepostitory
    {
        private readonly List<CashDepositDto> _depoziti = new List<CashDepositDto>();

        public Task Create(CashDepositDto cashDepositDto)
        {
            _depoziti.Add(cashDepositDto);
            return Task.CompletedTask;
        }

        public CashDepositDto GetDeposit(string id) => _depoziti.FirstOrDefault(x => x.Id == id);

        public CashDepositDto GetDeposit(string pib, string tcrCode, DateTime datum) =>
            _depoziti.FirstOrDefault(x => x.Pib == pib && x.TCRCode == tcrCode && x.ChangeDateTime.Date == datum.Date && x.Amount >= 0);

        public Task<CashDepositDto> GetDepositAsync(string pib, string tcrCode, DateTime datum) => Task.FromResult(GetDeposit(pib, tcrCode, datum));

        public Task<IEnumerable<CashDepositDto>> GetDeposites(string pib) =>
            Task.FromResult(_depoziti.Where(x => x.Pib == pib).ToList().AsEnumerable());

        public Task<IEnumerable<CashDepositDto>> GetWithdraws(string pib, string tcrCode, DateTime datum) =>
            Task.FromResult(_depoziti.Where(x => x.Pib == pib && x.TCRCode == tcrCode && x.ChangeDateTime.Date == datum.Date && x.Amount < 0).ToList().AsEnumerable());
    }
}
