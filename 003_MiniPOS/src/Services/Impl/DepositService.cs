/*
 * Reads and records per-register cash deposit entries through the deposit repository. The day
 * queries build a window from midnight to 23:59:59, let the repository filter by time, then filter
 * by register code and operation type in memory. Saving looks up an entry from today with the same
 * operation and register: if one is found, its fields are overwritten; otherwise the new deposit
 * is added.
 */
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    public class DepositService : IDepositService
    {
        private readonly IDepositRepository _depositRepository;
        public DepositService(IDepositRepository depositRepository)
        {
            _depositRepository = depositRepository;
        }

        public async Task<bool> CheckDepositForDay()
        {
            var danas = DateTime.Today;
            danas = new DateTime(danas.Year, danas.Month, danas.Day);
            // True if any entry has changed since today's midnight, whatever its register or
            // operation.
            var entitet = await _depositRepository.FindAsync(x => x.ChangeDateTime >= danas);
            return entitet != null;
        }

        public async Task<decimal> GetDepositeForDay(string tcrCode, DateTime? datum )
        {
            // A null date falls back to today; any time of day is dropped so the window always
            // starts at midnight.
            var danas = datum.HasValue ? datum.Value : DateTime.Today;
            danas = new DateTime(danas.Year, danas.Month, danas.Day);
            // The end is midnight plus 24 hours minus one second, so a 00:00:00 start gives
            // 23:59:59, compared with a strict less-than.
            var sutra = danas.AddHours(24).AddSeconds(-1);

            // Newest first, so FirstOrDefault picks the most recent INITIAL entry for that
            // register; with none, zero is returned.
            var entitet = (await _depositRepository.GetAsync(x => x.ChangeDateTime >= danas && x.ChangeDateTime < sutra)).Where(x => x.TCRCode == tcrCode).OrderByDescending(x=> x.ChangeDateTime).Where(x => x.Operation== CashDepositOperationType.INITIAL).FirstOrDefault();
            return entitet != null ? entitet.CashAmt : decimal.Zero;
        }
        public async Task<decimal> GetWithdrawForDay(string tcrCode, DateTime? datum)
        {
            var danas = datum.HasValue ? datum.Value : DateTime.Today;
            danas = new DateTime(danas.Year, danas.Month, danas.Day);
            var sutra = danas.AddHours(24).AddSeconds(-1);

            // This adds up every WITHDRAW amount for the register in the window; Sum over no
            // entries yields zero.
            return (await _depositRepository.GetAsync(x => x.ChangeDateTime >= danas && x.ChangeDateTime < sutra)).Where(x => x.TCRCode == tcrCode).Where(x => x.Operation == CashDepositOperationType.WITHDRAW).Sum(x => x.CashAmt);
        }

        public async Task SaveDepositAsync(Deposit deposit)
        {
            var danas = DateTime.Today;
            // New entries are stamped one second after today's midnight, and the lookup matches
            // entries from that moment onwards with the same operation and register.
            danas = new DateTime(danas.Year, danas.Month, danas.Day).AddSeconds(1);
            var depozit = await _depositRepository.FindAsync(x => x.ChangeDateTime >= danas && x.Operation == deposit.Operation && x.TCRCode == deposit.TCRCode);
            if(depozit == null)
            {
                deposit.ChangeDateTime = danas;
                await _depositRepository.AddAsync(deposit);
            }
            else
            {
                // This overwrites the stored entry with the incoming values; ChangeDateTime is
                // taken from the caller here, not stamped.
                depozit.CashAmt = deposit.CashAmt;
                depozit.Operation = deposit.Operation;
                depozit.ChangeDateTime = deposit.ChangeDateTime;
                depozit.Description = deposit.Description;
                depozit.TCRCode = deposit.TCRCode;
                depozit.Pib = deposit.Pib;
                await _depositRepository.UpdateAsync(depozit);
            }



        }

    }
}
