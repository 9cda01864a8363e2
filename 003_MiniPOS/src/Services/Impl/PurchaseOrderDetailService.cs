/*
 * Stores purchase order detail lines by adding them one at a time through the detail repository.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    public class PurchaseOrderDetailService : IPurchaseOrderDetailService
    {
        private readonly IPurchaseOrderDetailRepository _purchaseorderDetailRepository;

        public PurchaseOrderDetailService(IPurchaseOrderDetailRepository purchaseorderDetailRepository)
        {
            _purchaseorderDetailRepository = purchaseorderDetailRepository;
        }

        /// <summary>
        /// Inserts in list order with one call per line, so a failure partway leaves the earlier
        /// lines saved; an empty list does nothing.
        /// </summary>
        public async Task SavePurchaseOrderDetailAsync(List<PurchaseOrderDetail> purchaseorderDetails)
        {
            foreach (var purchaseOrderDetail in purchaseorderDetails)
            {
                await _purchaseorderDetailRepository.AddAsync(purchaseOrderDetail);
            }
        }
    }
}
