/*
 * Backs the popup for editing one sale order line, with its behaviour gated by application
 * settings stored as JSON. The constructor starts loading those settings on a background task.
 * InitializeAsync and IsQuantityValid both await that task before reading the settings, so either
 * may be called right after construction. InitializeAsync refreshes CanChangePrice, optionally
 * fetches the stock balance for display, then publishes the line item; IsQuantityValid later
 * relies on that item when checking a requested quantity against stock.
 */
using DataModel;
using DataModel.Enums;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace MiniPOS.ViewModels
{
    public class PopupUpdateItemInSaleOrderViewModel : ViewModelBase
    {
        private ProductInSaleOrder _productInSaleOrder;
        private readonly IProductService _productService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// A single shared load task; awaiting it again after it completes returns at once, so the
        /// settings are fetched only once per view model.
        /// </summary>
        private readonly Task _loadSettings;

        /// <summary>
        /// Defaults to a fresh instance so flag reads have an object before the load finishes or
        /// when no stored setting exists; the load replaces it with the deserialized one.
        /// </summary>
        public ApplicationSettings ApplicationSettings { get; set; } = new ApplicationSettings();

        #region Requst Function

        #region Init

        public PopupUpdateItemInSaleOrderViewModel(IProductService productService,
                                                    ISettingsService settingsService)
        {
            _productService = productService;
            _settingsService = settingsService;
            // Settings load in the background; the checks below wait for them.
            _loadSettings = Task.Run(async () =>
            {
                await LoadApplicationSettings();
            });
        }

        private async Task LoadApplicationSettings()
        {
            // Picks the setting record whose type is ApplicationSetting; its Data string holds the
            // serialized ApplicationSettings.
            var setting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.ApplicationSetting);
            if(setting  != null)
            {
                ApplicationSettings = JsonConvert.DeserializeObject<ApplicationSettings>(setting.Data);
            }
        }

        /// <summary>
        /// Returns false when selling on negative stock is blocked and either the balance is
        /// already below zero or the request exceeds it. For example, with a balance of 5, quantity
        /// 5 passes and 7 fails; with a balance of -1, any quantity fails. With the flag off, or
        /// with no balance record, it returns true. When the flag is on, ProductInSaleOrder must
        /// already be set, which happens when InitializeAsync runs with a line item.
        /// </summary>
        public async Task<bool> IsQuantityValid(int quantity)
        {
            await _loadSettings;
            if (ApplicationSettings.IsPreventSellWhenNegative)
            {
                var stockBalance =  await _productService.GetStockBalanceByProduct(ProductInSaleOrder.Id, ProductInSaleOrder.UnitId);
                if (stockBalance != null)
                {
                    if(stockBalance.Quantity < 0)
                    {
                        return false;
                    }
                    
                    if(quantity > stockBalance.Quantity)
                    {
                        return false;
                    }
                }

            }
            return true;
        }
        #endregion

        public ProductInSaleOrder ProductInSaleOrder
        {
            get { return _productInSaleOrder; }
            set
            {
                _productInSaleOrder = value;
                RaisePropertyChanged(() => ProductInSaleOrder);
            }
        }

        private float _stockBalanceQty;
        public float StockBalanceQty
        {
            get { return _stockBalanceQty; }
            set
            {
                _stockBalanceQty = value;
                RaisePropertyChanged(() => StockBalanceQty);
            }
        }

        private bool _showStockBalance;
        public bool ShowStockBalance
        {
            get { return _showStockBalance; }
            set
            {
                _showStockBalance = value;
                RaisePropertyChanged(() => ShowStockBalance);
            }
        }

        /// <summary>
        /// Returns the IsEnableStaffCannotAdjustSalePrice flag unchanged, or false if
        /// ApplicationSettings is null.
        /// </summary>
        public bool CanChangePrice
        {
            get
            {
                if(ApplicationSettings == null)
                {
                    return false;
                }

                return  ApplicationSettings.IsEnableStaffCannotAdjustSalePrice;
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            await _loadSettings;
            // CanChangePrice has no setter or backing field, and its value changes only once the
            // settings load, so its notification is raised here by hand.
            RaisePropertyChanged(() => CanChangePrice);
            var productInSaleOrder = navigationData as ProductInSaleOrder;
            if (productInSaleOrder != null)
            {
                // Stock is fetched only when display is enabled; otherwise StockBalanceQty stays 0
                // and ShowStockBalance stays false.
                if(ApplicationSettings.IsDisplayStockBalanceQty)
                {
                    StockBalanceQty = await GetStockBalanceByProduct(productInSaleOrder.Id, productInSaleOrder.UnitId);
                    ShowStockBalance = true;
                }

                ProductInSaleOrder = productInSaleOrder;
            }
            IsBusy = false;
        }

        private async Task<float> GetStockBalanceByProduct(string productId, string unitId)
        {
            var stockBalance = await _productService.GetStockBalanceByProduct(productId, unitId);
            return stockBalance != null ? stockBalance.Quantity : 0;
        }
        #endregion

    }
}
