/*
 * Bundles the state of a sale order being built: the chosen customer, the customer list, the
 * order's product lines and the chosen Operater.
 */
using MiniPOS.Entity;
using System.Collections.ObjectModel;

namespace MiniPOS.Models
{
    public class OrderInfo
    {
        public Customer SelectedCustomer { get; set; }
        public ObservableCollection<Customer> Customers { get; set; }
        public ObservableCollection<ProductInSaleOrder> ProductInSaleOrder { get; set; }
        public Operater SelectedOperater { get; set; }
    }
}
