/*
 * Bundles the state of a purchase order being built: the chosen supplier, the supplier list and
 * the order's product lines.
 */
using MiniPOS.Entity;
using System.Collections.ObjectModel;

namespace MiniPOS.Models
{
    public class PurchaseOrderInfo
    {
        public Supplier SelectedSupplier { get; set; }
        public ObservableCollection<Supplier> Suppliers { get; set; }
        public ObservableCollection<ProductInPurchaseOrder> ProductInPurchaseOrder { get; set; }
    }
}
