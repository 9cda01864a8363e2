/*
 * Declares saving a list of OrderDetail rows in one call, and reading a list filtered by a
 * predicate through GetTop10ProductAsync.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IOrderDetailService
    {
        Task SaveOrderDetailAsync(List<OrderDetail> orderDetails);
        Task<List<OrderDetail>> GetTop10ProductAsync(Expression<Func<OrderDetail, bool>> expression);
    }
}
