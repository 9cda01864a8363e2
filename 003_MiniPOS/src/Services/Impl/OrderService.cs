using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Sales orders: the header is stored with its lines and payments linked through
    /// SQLiteNetExtensions, as purchase orders are.
    /// </summary>
    public class OrderService : IOrderService
    {
        private readonly IOrderRepository _orderRepository;

        public OrderService(IOrderRepository orderRepository)
        {
            _orderRepository = orderRepository;
        }

        public async Task SaveOrderAsync(Order order)
        {
            await _orderRepository.InsertWithChildrenAsync(order);
        }

        public async Task UpdateOrderWithDetails(Order order)
        {
            await _orderRepository.UpdateWithChildrenAsync(order);
        }

        /// <summary>
        /// Both bounds are inclusive; the orders come with their lines and payments.
        /// </summary>
        public async Task<List<Order>> GetOrderByPeriodAsync(DateTime fromDate, DateTime toDate)
        {
            return await _orderRepository.GetTableWithAllChildrenAsync(Period(fromDate, toDate));
        }

        public async Task<Order> GetAsync(string id)
        {
            var orders = await _orderRepository.GetTableWithAllChildrenAsync(x => x.Id == id);
            return orders.FirstOrDefault();
        }

        /// <summary>
        /// The same period as GetOrderByPeriodAsync, headers only.
        /// </summary>
        public async Task<List<Order>> GetOrderListByPeriodAsync(DateTime fromDate, DateTime toDate)
        {
            return await _orderRepository.GetAsync(Period(fromDate, toDate));
        }

        /// <summary>
        /// Cash and non-cash orders keep separate counters, Broj and BrojNoCash, within the year,
        /// as in BillRepostitory.GetNextInvNo.
        /// </summary>
        public async Task<int> GetNextBroj(bool cash, string tcrCode, string businessUnitCode, int year)
        {
            var pocetak = DateTimeHelpers.GetDate(new DateTime(year, 1, 1));
            var kraj = DateTimeHelpers.GetDate(new DateTime(year + 1, 1, 1));
            Order order;
            if (cash)
            {
                order = await _orderRepository.GetMax(x => x.TcrCode == tcrCode && x.BusinessUnitCode == businessUnitCode && x.Cash == true && x.OrderDate >= pocetak && x.OrderDate < kraj, o => o.Broj);
            }
            else
            {
                order = await _orderRepository.GetMax(x => x.TcrCode == tcrCode && x.BusinessUnitCode == businessUnitCode && x.Cash == false && x.OrderDate >= pocetak && x.OrderDate < kraj, o => o.BrojNoCash);
            }

            if (order == null)
            {
                return 1;
            }
            return cash ? order.Broj + 1 : order.BrojNoCash + 1;
        }

        static Expression<Func<Order, bool>> Period(DateTime fromDate, DateTime toDate)
        {
            var fromDateTicks = DateTimeHelpers.GetDate(fromDate);
            var toDateTicks = DateTimeHelpers.GetDate(toDate);
            return x => x.OrderDate >= fromDateTicks && x.OrderDate <= toDateTicks;
        }
    }
}
