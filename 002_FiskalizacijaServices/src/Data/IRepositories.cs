/*
 * Declares the storage contracts of the fiscal service: fiscal settings, certificates, bills, cash
 * deposits and withdrawals, and sellers. Many lookups take a pib string, a register code and a
 * date or year. Most calls return tasks; SaveSetting, SaveCertificates, CreateTableFiscalLog,
 * GetBill and GetDeposit are synchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fiskalizacija.Models;

namespace Fiskalizacija.Data
{
    public interface IFiscalSettingsRepository
    {
        Task<FiscalSettings> Add(FiscalSettings setting);
        Task<List<FiscalSettings>> GetSettings();
        /// <summary>
        /// A call with no argument binds to the parameterless overload above, since C# prefers a
        /// candidate that needs no default filled in; this one runs only when an argument is
        /// passed.
        /// </summary>
        Task<List<FiscalSettings>> GetSettings(string pib = null);
        void SaveSetting(List<FiscalSettings> settings);
        Task<List<FiscalSettings>> GetByPib(string pib);
        Task<FiscalSettings> GetByTcr(string pib, string tcr);
        Task RemoveTcr(string tcr);
        /// <summary>
        /// Two overloads: one takes the register code alone, the other is scoped to a pib as well.
        /// </summary>
        Task RemoveTcr(string pib, string tcr);
    }

    public interface ICertificateRepository
    {
        Task<Sertifikat> Add(Sertifikat sertifikat);
        Task<List<Sertifikat>> GetCertifikates();
        void SaveCertificates(List<Sertifikat> sertifikats);
        Task<Sertifikat> GetSertifikat(string pib, bool stamp);
    }

    /// <summary>
    /// GetBill and GetBillAsync return null when no bill has the IIC.
    /// </summary>
    public interface IBillRepostitory
    {
        Task Create(BillDto bill);
        Task CreateError(BillDto bill);
        void CreateTableFiscalLog();
        /// <summary>
        /// Synchronous twin of GetBillAsync below.
        /// </summary>
        BillDto GetBill(string ikof);
        Task<BillDto> GetBillAsync(string ikof);
        Task<IEnumerable<BillDto>> GetBills(string pib, string tcrCode, int year);
        Task<IEnumerable<BillDto>> GetBillsForDay(string pib, string tcrCode, DateTime datum);
        Task<IEnumerable<BillDto>> GetBillsForMonth(string pib, string tcrCode, int year, int month);
        Task<IEnumerable<BillDto>> GetOffLineBillsForDay(string pib, string tcrCode, DateTime datum);
        /// <summary>
        /// Takes the cash flag, register, unit and year, and returns an int, the type of
        /// InvoiceType.InvOrdNum.
        /// </summary>
        Task<int> GetNextInvNo(bool cash, string tcrCode, string businessUnitCode, int year);
        Task<bool> IkofExists(string ikof);
        Task UpdateOffLine(BillDto bill);
    }

    public interface IDepositRepostitory
    {
        Task Create(CashDepositDto cashDepositDto);
        CashDepositDto GetDeposit(string id);
        CashDepositDto GetDeposit(string pib, string tcrCode, DateTime datum);
        Task<CashDepositDto> GetDepositAsync(string pib, string tcrCode, DateTime datum);
        Task<IEnumerable<CashDepositDto>> GetDeposites(string pib);
        Task<IEnumerable<CashDepositDto>> GetWithdraws(string pib, string tcrCode, DateTime datum);
    }

    public interface ISellerRepository
    {
        Task<SellerDto> Add(SellerDto seller);
        Task<SellerDto> Get(string pib);
        Task<IEnumerable<SellerDto>> GetAll(string pib = null);
    }
}
