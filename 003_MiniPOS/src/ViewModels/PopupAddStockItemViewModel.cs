/*
 * Backs a popup for adding a product to a purchase order. InitializeAsync takes the product line
 * from navigation data, fetches its stock balance from the product service by product Id and unit
 * Id, and exposes both for binding. No setting controls this fetch, so the stock figure is always
 * loaded. IsBusy is set while the lookup runs.
 */
using System;
using System.Threading.Tasks;
using MiniPOS.Entity;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class PopupAddStockItemViewModel : ViewModelBase
    {
        ProductInPurchaseOrder _productInPurchaseOrder;
        readonly IProductService _productService;
        float _stockBalanceQty;

        public PopupAddStockItemViewModel(IProductService productService)
        {
            _productService = productService;
        }

        public ProductInPurchaseOrder ProductInPurchaseOrder
        {
            get => _productInPurchaseOrder;
            set
            {
                _productInPurchaseOrder = value;
                RaisePropertyChanged(() => ProductInPurchaseOrder);
            }
        }

        public float StockBalanceQty
        {
            get => _stockBalanceQty;
            set
            {
                _stockBalanceQty = value;
                RaisePropertyChanged(() => StockBalanceQty);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            if (navigationData is ProductInPurchaseOrder productInPurchaseOrder)
            {
                // The stock is fetched before the product is assigned; any other navigation data
                // leaves both properties unchanged.
                StockBalanceQty = await GetStockBalanceByProduct(productInPurchaseOrder.Id, productInPurchaseOrder.UnitId);
                ProductInPurchaseOrder = productInPurchaseOrder;
            }

            IsBusy = false;
        }
        /// <summary>
        /// A missing stock record is reported as 0 rather than as an error.
        /// </summary>
        async Task<float> GetStockBalanceByProduct(string productId, string unitId)
        {
            var stockBalance = await _productService.GetStockBalanceByProduct(productId, unitId);
            return stockBalance != null ? stockBalance.Quantity : 0f;
        }
    }
}
