/*
 * Satisfies IDepositRepostitory without any storage of its own. Create completes at once with
 * nothing written. GetDeposit by id hands back a new, empty CashDepositDto on every call.
 */
using Fiskalizacija.Data;
using Fiskalizacija.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.FiscalImpl
{
    public class DepositRepostitory : IDepositRepostitory
    {
        public Task Create(CashDepositDto cashDepositDto)
        {
            return Task.FromResult(true);
        }

        public CashDepositDto GetDeposit(string id)
        {
            return new CashDepositDto();
        }

        public CashDepositDto GetDeposit(string pib, string tcrCode, DateTime datum)
        {
            throw new NotImplementedException();
        }

        public Task<CashDepositDto> GetDepositAsync(string pib, string tcrCode, DateTime datum)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<CashDepositDto>> GetDeposites(string pib)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<CashDepositDto>> GetWithdraws(string pib, string tcrCode, DateTime datum)
        {
            throw new NotImplementedException();
        }
    }
}
