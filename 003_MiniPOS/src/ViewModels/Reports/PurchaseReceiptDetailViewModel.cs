/*
 * Shows one purchase order handed over on navigation and prints it again on request.
 * InitializeAsync takes the order and reads store and printer settings from the stored setting
 * rows, whose Data is JSON. PrintBill then combines the order lines with those settings into a
 * BillInfo and sends it to a network, serial or Bluetooth printer, as the printer settings choose.
 * Until InitializeAsync has loaded them, printing uses the empty default settings objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Interfaces;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Reports
{
    /// <summary>
    /// One purchase receipt with its lines; the toolbar prints it again.
    /// </summary>
    public class PurchaseReceiptDetailViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        private PurchaseOrder _purchaseOrder;
        /// <summary>
        /// Default instances keep printing free of null settings when no matching setting row
        /// exists.
        /// </summary>
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();

        public PurchaseReceiptDetailViewModel(ISettingsService settingsService, IMapper mapper)
        {
            _settingsService = settingsService;
            Mapper = mapper;
        }

        public IMapper Mapper { get; }

        public PurchaseOrder PurchaseOrder
        {
            get { return _purchaseOrder; }
            set { _purchaseOrder = value; RaisePropertyChanged(() => PurchaseOrder); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Navigation data of any other type leaves the current order unchanged.
            if (navigationData is PurchaseOrder purchaseOrder)
                PurchaseOrder = purchaseOrder;

            var dbSettings = await _settingsService.GetAllSettingsAsync();
            // The first row of each setting type is used; a null result from the service skips
            // both.
            var settings = dbSettings?.FirstOrDefault(x => x.SettingType == (int)SettingType.StoreSetting);
            var printerSettings = dbSettings?.FirstOrDefault(x => x.SettingType == (int)SettingType.PrinterSetting);
            if (settings != null)
                StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(settings.Data);
            if (printerSettings != null)
                PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(printerSettings.Data);
        }

        public ICommand ToolbarPrintCommand => new Command(async () => await PrintBill(PurchaseOrder));

        async Task PrintBill(PurchaseOrder purchaseOrder)
        {
            // Without an order there is nothing to print, so the command does nothing.
            if (purchaseOrder == null)
                return;

            // Purchase lines are first turned into ProductInSaleOrder with the purchase quantity
            // and price, then mapped to DTOs by AutoMapper; a null detail list prints no lines,
            // and a line without a product prints no name.
            var billInfo = new BillInfo
            {
                Products = Mapper.Map<List<ProductInSaleOrderDto>>((purchaseOrder.PurchaseOrderDetails ?? new List<PurchaseOrderDetail>()).Select(x => new ProductInSaleOrder
                {
                    Name = x.Product?.Name,
                    Quantity = x.PurchaseQuantity,
                    Price = x.PurchasePrice
                }).ToList()),
                DeductMoney = purchaseOrder.PurchaseDiscount,
                ShopInfo = new ShopInfo
                {
                    CompanyName = StoreSettings?.CompanyName,
                    CompanyAddress = StoreSettings?.CompanyAddress,
                    ShopName = StoreSettings?.StoreName,
                    ShopAddress = StoreSettings?.StoreAddress,
                    PhoneNumber = StoreSettings?.Mobile,
                    TaxNumber = StoreSettings?.TaxNumber,
                    BusinessUnitCode = StoreSettings?.BusinessUnitCode,
                },
                OrderDate = purchaseOrder.PurchaseOrderDateValue,
                ReceiptHeader = PrinterSettings.PurchaseOrderHeader,
                ReceiptFooter = string.Empty,
                PrinterSettings = PrinterSettings
            };

            // Each printer branch returns, so only one path runs; when Print reports false, the
            // alert shows the printer's Greska text.
            if (PrinterSettings.ConnectionType == ConnectionType.Network)
            {
                var printer = DependencyService.Get<IPrinterNetwork>();
                if (!await printer.Print(PrinterSettings.IpAddress, PrinterSettings.Port, billInfo))
                    await DialogService.ShowAlertAsync($"Nije moguće štampati, greška {printer.Greska}", "Greška kod štampe", "Ok");
                return;
            }
            if (PrinterSettings.ConnectionType == ConnectionType.SerialPort)
            {
                var printer = DependencyService.Get<IPrinterSerialPort>();
                if (!await printer.Print(PrinterSettings.DefaultDevice, billInfo))
                    await DialogService.ShowAlertAsync($"Nije moguće štampati, greška {printer.Greska}", "Greška kod štampe", "Ok");
                return;
            }

            // Any other connection type falls through to Bluetooth.
            var adapter = App.BluetoothAdapter;
            // If the adapter is still off after Enable, nothing is printed and no message is
            // shown.
            if (!adapter.IsBluetoothTurnOn)
                adapter.Enable();
            if (adapter.IsBluetoothTurnOn)
            {
                // Only the Bluetooth print is wrapped, so its exceptions end in an alert that
                // carries the exception message.
                try
                {
                    if (!await adapter.Print(PrinterSettings?.DefaultDevice, billInfo))
                        await DialogService.ShowAlertAsync(AppResources.PrintError, AppResources.Warning, "OK");
                }
                catch (Exception e)
                {
                    await DialogService.ShowAlertAsync("Greška " + e.Message, AppResources.Warning, "OK");
                }
            }
        }
    }
}
