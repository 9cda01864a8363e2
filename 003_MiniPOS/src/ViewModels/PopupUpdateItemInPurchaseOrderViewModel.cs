/*
 * Backs the popup for editing one line of a purchase order. It exposes bindable code, quantity,
 * price, name and stock fields, and each raises a change notification when set. InitializeAsync
 * takes the ProductInPurchaseOrder passed as navigation data and asks the product service for that
 * product's stock balance in the line's unit. It then publishes both, keeping IsBusy true for the
 * whole call.
 */
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.ViewModels
{
    public class PopupUpdateItemInPurchaseOrderViewModel : ViewModelBase
    {
        private string _code;
        private int _purchasequantity;
        private float _purchaseprice;
        private string _productName;
        private float _stockBalanceQty;
        /// <summary>
        /// The line item being edited; it is only assigned by InitializeAsync when the navigation
        /// data is a ProductInPurchaseOrder, so otherwise it keeps its previous value (null on a
        /// fresh instance).
        /// </summary>
        private ProductInPurchaseOrder _productInPurchaseOrder;

        private readonly IProductService _productService;
        public PopupUpdateItemInPurchaseOrderViewModel(IProductService productService)
        {
            _productService = productService;
        }

        public ProductInPurchaseOrder ProductInPurchaseOrder
        {
            get { return _productInPurchaseOrder; }
            set
            {
                _productInPurchaseOrder = value;
                RaisePropertyChanged(() => ProductInPurchaseOrder);
            }
        }

        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged(() => Code);
            }
        }

        public int PurchaseQuantity
        {
            get { return _purchasequantity; }
            set
            {
                _purchasequantity = value;
                RaisePropertyChanged(() => PurchaseQuantity);
            }
        }

        public float PurchasePrice
        {
            get { return _purchaseprice; }
            set
            {
                _purchaseprice = value;
                RaisePropertyChanged(() => PurchasePrice);
            }
        }

        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                RaisePropertyChanged(() => ProductName);
            }
        }
        /// <summary>
        /// Stock on hand for the edited product in its unit; it is 0 when the service returns no
        /// balance record.
        /// </summary>
        public float StockBalanceQty
        {
            get { return _stockBalanceQty; }
            set
            {
                _stockBalanceQty = value;
                RaisePropertyChanged(() => StockBalanceQty);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // The as-cast yields null for any other type or for null input, so the popup then
            // stays empty, but IsBusy is still cleared below.
            var productInPurchaseOrder = navigationData as ProductInPurchaseOrder;
            if (productInPurchaseOrder != null)
            {
                // The balance is awaited before ProductInPurchaseOrder is assigned, so
                // StockBalanceQty is already updated when the item's change notification fires.
                StockBalanceQty = await GetStockBalanceByProduct(productInPurchaseOrder.Id, productInPurchaseOrder.UnitId);
                ProductInPurchaseOrder = productInPurchaseOrder;
            }
            IsBusy = false;
        }

        private async Task<float> GetStockBalanceByProduct(string productId, string unitId)
        {
            var stockBalance = await _productService.GetStockBalanceByProduct(productId, unitId);
            // A missing balance record maps to 0, so a product with no record in this unit shows 0
            // instead of causing a null dereference.
            return stockBalance != null ? stockBalance.Quantity : 0;
        }
    }
}
