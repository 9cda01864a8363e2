/*
 * Declares saving a purchase order, updating it together with its details, and listing purchase
 * orders between a from date and a to date.
 */
using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IPurchaseOrderService
    {
        Task SavePurchaseOrderAsync(PurchaseOrder purchaseorder);
        Task UpdateOrderWithDetails(PurchaseOrder purchaseorder);
        Task<List<PurchaseOrder>> GetPurchaseOrderByPeriodAsync(DateTime fromDate, DateTime toDate);
    }
}
