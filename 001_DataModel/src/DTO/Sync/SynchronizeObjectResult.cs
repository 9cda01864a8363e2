/*
 * Bundles the parameters of one sync with one container per entity kind, and each container has
 * HasData so empty kinds can be skipped. Orders and purchase orders carry only additions. None of
 * these properties is set here, so any can be null.
 */
using DataModel.DTO.Apis;

namespace DataModel.DTO.Sync
{
    public class SynchronizeObjectResult
    {
        public SynchronizeObjectParams SyncParams { get; set; }
        public SynchronizeProduct Products { get; set; }
        public SynchronizeCategory Categories { get; set; }
        public SynchronizeUnit Units { get; set; }
        public SynchronizeTax Taxes { get; set; }
        public SynchronizeOperater Operaters { get; set; }
        public SynchronizeDeposit Deposits { get; set; }
        public SynchronizeCustomer Customers { get; set; }
        public SynchronizeSupplier Suppliers { get; set; }
        public SynchronizeOrder Orders { get; set; }
        public SynchronizePurchaseOrder PurchaseOrders { get; set; }
    }
}
