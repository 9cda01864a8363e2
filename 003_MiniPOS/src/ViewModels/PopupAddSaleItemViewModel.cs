/*
 * Backs a popup for adding a product to a sale: it takes the product line from navigation data,
 * can show that product's current stock, and checks a requested quantity against stock. The
 * constructor starts one task that reads the application settings from the settings service.
 * InitializeAsync and IsQuantityValid both await that same task before reading
 * ApplicationSettings, so neither acts while the load is still running. Stock figures come from
 * the product service, looked up by product Id and unit Id.
 */
using DataModel;
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Models;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class PopupAddSaleItemViewModel : ViewModelBase
    {
        ProductInSaleOrder _productInSaleOrder;
        readonly IProductService _productService;
        readonly ISettingsService _settingsService;
        /// <summary>
        /// The settings load runs once per instance; awaiting a task that has already finished
        /// returns at once, and if the load threw, each await rethrows that same error.
        /// </summary>
        readonly Task _loadSettings;
        float _stockBalanceQty;
        bool _showStockBalance;

        /// <summary>
        /// Starts as a default instance so the settings checks have an object to read when no
        /// application setting row is stored.
        /// </summary>
        public ApplicationSettings ApplicationSettings { get; set; } = new ApplicationSettings();

        public PopupAddSaleItemViewModel(IProductService productService, ISettingsService settingsService)
        {
            _productService = productService;
            _settingsService = settingsService;

            // Settings load in the background; the checks below wait for it to finish.
            _loadSettings = Task.Run(async () => {
                await LoadApplicationSettings();
            });
        }

        public ProductInSaleOrder ProductInSaleOrder
        {
            get => _productInSaleOrder;
            set
            {
                _productInSaleOrder = value;
                RaisePropertyChanged(() => ProductInSaleOrder);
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
        public bool ShowStockBalance
        {
            get => _showStockBalance;
            set
            {
                _showStockBalance = value;
                RaisePropertyChanged(() => ShowStockBalance);
            }
        }

        private async Task LoadApplicationSettings()
        {
            // The application setting row holds the settings as JSON; when it is absent the
            // defaults stay.
            var setting = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.ApplicationSetting);

            if (setting != null)
            {
                ApplicationSettings = JsonConvert.DeserializeObject<ApplicationSettings>(setting.Data);
            }
        }

        /// <summary>
        /// Returns false only when negative selling is prevented and a stock record exists that is
        /// zero or below, or smaller than the quantity. For example, stock 5 allows a quantity of 5
        /// but rejects 6, and stock 0 rejects even 1. With the setting off, or with no stock
        /// record, any quantity passes.
        /// </summary>
        public async Task<bool> IsQuantityValid(int quantity)
        {
            await _loadSettings;
            if (ApplicationSettings.IsPreventSellWhenNegative)
            {
                // Reads ProductInSaleOrder, so InitializeAsync must already have set it from the
                // navigation data.
                var stockBalance = await _productService.GetStockBalanceByProduct(ProductInSaleOrder.Id, ProductInSaleOrder.UnitId);

                if (stockBalance != null)
                {
                    if (stockBalance.Quantity <= 0) // Ako je 0 ili negativno onda nema pravo da se dodaje proizvod u racun
                    {
                        return false;
                    }
                    else // ako nije 0 a quantity je veci nema pravo dodavanja
                    {
                        if (quantity > stockBalance.Quantity)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            await _loadSettings;

            // Any other navigation data leaves the product and the stock display as they were.
            if (navigationData is ProductInSaleOrder productInSaleOrder)
            {
                // The stock figure is fetched and shown only when the display setting is on.
                if (ApplicationSettings.IsDisplayStockBalanceQty)
                {
                    StockBalanceQty = await GetStockBalanceByProduct(productInSaleOrder.Id, productInSaleOrder.UnitId);
                    ShowStockBalance = true;
                }

                ProductInSaleOrder = productInSaleOrder;
            }

            IsBusy = false;
        }

        /// <summary>
        /// A missing stock record becomes 0, so the popup shows no record and an empty stock the
        /// same way.
        /// </summary>
        async Task<float> GetStockBalanceByProduct(string productId, string unitId)
        {
            var stockBalance = await _productService.GetStockBalanceByProduct(productId, unitId);
            return stockBalance != null ? stockBalance.Quantity : 0f;
        }
    }
}
