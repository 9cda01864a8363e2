/*
 * Declares one awaitable call that saves a list of PurchaseOrderDetail rows together.
 */
using MiniPOS.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IPurchaseOrderDetailService
    {
        Task SavePurchaseOrderDetailAsync(List<PurchaseOrderDetail> purchaseorderDetails);
    }
}
