using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Saves sales order lines one at a time, like the purchase order lines.
    /// </summary>
    public class OrderDetailService : IOrderDetailService
    {
        private readonly IOrderDetailRepository _orderDetailRepository;

        public OrderDetailService(IOrderDetailRepository orderDetailRepository)
        {
            _orderDetailRepository = orderDetailRepository;
        }

        public async Task SaveOrderDetailAsync(List<OrderDetail> orderDetails)
        {
            foreach (var orderDetail in orderDetails)
            {
                await _orderDetailRepository.AddAsync(orderDetail);
            }
        }

        /// <summary>
        /// Returns every matching line; the caller groups and ranks them.
        /// </summary>
        public async Task<List<OrderDetail>> GetTop10ProductAsync(Expression<Func<OrderDetail, bool>> expression)
        {
            return await _orderDetailRepository.GetAsync(expression);
        }
    }
}
