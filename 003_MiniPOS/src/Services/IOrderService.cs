/*
 * Declares saving orders, updating them together with their details, period queries, lookup by
 * string id, and retrieval of the next number.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IOrderService
    {
        Task SaveOrderAsync(Order order);
        Task UpdateOrderWithDetails(Order order);
        Task<List<Order>> GetOrderByPeriodAsync(DateTime fromDate, DateTime toDate);
        Task<Order> GetAsync(string id);
        Task<List<Order>> GetOrderListByPeriodAsync(DateTime fromDate, DateTime toDate);
        /// <summary>
        /// The next Broj is requested for a combination of the cash flag, tcrCode, businessUnitCode
        /// and year.
        /// </summary>
        Task<int> GetNextBroj(bool cash, string tcrCode, string businessUnitCode, int year);
    }
}
