/*
 * Declares the asynchronous operations the POS calls on the fiscal side. These fiscalize bills and
 * cash deposits, cancel a bill given its ikof or the whole bill, register or deactivate a TCR,
 * look bills up, and compute an Ikof from the bill's key fields.
 */
using System;
using System.Threading.Tasks;
using Fiskalizacija.Models;

namespace Fiskalizacija.Services
{
    public interface IFiskalizacijaService
    {
        Task<FiscalBillOutput> FiskalizujRacun(BillDto order);
        Task<CancelBillOutput> StornoRacuna(string ikof, bool bezgotovinski = false);
        Task<CancelBillOutput> StornoRacuna(BillDto bill);
        Task<FiscalDepositOutput> FiskalizujDepozit(CashDepositDto deposit);
        Task<FiscalDepositOutput> FiskalizujDepozitMinus(CashDepositDto deposit);
        Task<FiscalSettings> RegisterTcr(RegisterTcrInput input);
        Task<FiscalSettings> DeactivateTcr(RegisterTcrInput input);
        Task<BillDto> GetBill(string ikof);
        Task<BillDto> GetStorno(BillDto bill);
        Task<string> GenerateIkof(string pib, string tcrCode, DateTime issueDateTime, string invNum, decimal total);
    }
}
