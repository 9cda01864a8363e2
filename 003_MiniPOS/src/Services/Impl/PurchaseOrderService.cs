/*
 * Reads and writes purchase orders together with their child rows through one repository, and
 * lists the orders that fall within a date range.
 */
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
    public class PurchaseOrderService : IPurchaseOrderService
    {
        private readonly IPurchaseOrderRepository _purchaseorderRepository;

        public PurchaseOrderService(IPurchaseOrderRepository purchaseorderRepository)
        {
            _purchaseorderRepository = purchaseorderRepository;
        }

        public async Task<PurchaseOrder> GetOrderByIdAsync(Expression<Func<PurchaseOrder, bool>> expression)
        {
            var purchaseOrders = await _purchaseorderRepository.GetTableWithAllChildrenAsync(expression);

            // Returns the first order with its children that matches the predicate, or null when
            // none matches.
            return purchaseOrders.FirstOrDefault();
        }

        public async Task SavePurchaseOrderAsync(PurchaseOrder purchaseorder)
        {
            // Inserts the order and its children in a single repository call, so callers do not
            // save the details separately here.
            await _purchaseorderRepository.InsertWithChildrenAsync(purchaseorder);
        }

        public async Task UpdateOrderWithDetails(PurchaseOrder purchaseorder)
        {
            await _purchaseorderRepository.UpdateWithChildrenAsync(purchaseorder);
        }

        public async Task<List<PurchaseOrder>> GetPurchaseOrderByPeriodAsync(DateTime fromDate, DateTime toDate)
        {
            // Both bounds go through the same helper used for stored dates, so the comparison runs
            // on matching representations.
            var fromDateTicks = DateTimeHelpers.GetDate(fromDate);
            var toDateTicks = DateTimeHelpers.GetDate(toDate);

            // Both ends are inclusive: an order dated exactly on fromDate or toDate is included.
            Expression<Func<PurchaseOrder, bool>> expression = x => x.PurchaseOrderDate >= fromDateTicks && x.PurchaseOrderDate <= toDateTicks;

            return await _purchaseorderRepository.GetTableWithAllChildrenAsync(expression);
        }
    }
}
