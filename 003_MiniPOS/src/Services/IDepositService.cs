/*
 * Declares saving a deposit, a parameterless daily check, and decimal deposit and withdraw amounts
 * for a day, keyed by tcrCode and a nullable datum.
 */
using MiniPOS.Entity;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IDepositService
    {
        Task SaveDepositAsync(Deposit deposit);
        Task<bool> CheckDepositForDay();
        Task<decimal> GetDepositeForDay(string tcrCode, DateTime? datum);
        Task<decimal> GetWithdrawForDay(string tcrCode, DateTime? datum);
    }
}
