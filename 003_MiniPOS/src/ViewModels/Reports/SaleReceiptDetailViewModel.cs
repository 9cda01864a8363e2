/*
 * Shows one sale order and offers these actions on it: PDF export, fiscalization, storno, date
 * change and reprint. InitializeAsync sets the order and then loads store and printer settings.
 * Those settings feed the PDF file name, the fiscalization manager and every print path. IsOffLine
 * and CanStorno are computed from the order's Jikr, Ikof, IsOffLine, Stornirano and TotalPrice,
 * and the Order setter re-raises both. PrintBill turns the order into a BillInfo and sends it to a
 * network, serial or Bluetooth printer, chosen by PrinterSettings.ConnectionType.
 */
using AutoMapper;
using Bluetooth.Xamarin.Abstractions;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using Fiskalizacija;
using Fiskalizacija.Services;
using MiniPOS.AppSettings;
using MiniPOS.Helpers;
using MiniPOS.Interfaces;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Newtonsoft.Json;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using PdfGridCellStyle = Syncfusion.Pdf.Grid.PdfGridCellStyle;
using PdfGridLayoutFormat = Syncfusion.Pdf.Grid.PdfGridLayoutFormat;
using PdfGridRow = Syncfusion.Pdf.Grid.PdfGridRow;

namespace MiniPOS.ViewModels.Reports
{
    public class SaleReceiptDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty instance, so printing and PDF naming still have an object when no
        /// store setting record is found. LoadSettings replaces the whole object.
        /// </summary>
        private StoreSettings StoreSettings { get; set; } = new StoreSettings();
        /// <summary>
        /// Starts as an empty instance for the same reason. PrintBill reads ConnectionType and the
        /// header and footer from it directly.
        /// </summary>
        private PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
        /// <summary>
        /// Backing field for Order. Methods check Order for null and then read _order, which is the
        /// same object.
        /// </summary>
        private MiniPOS.Entity.Order _order;
        private readonly ISettingsService _settingsService;
        private readonly IFiskalizacijaManager _fiskalizacijaManager;
        private SelectReportPeriod _selectReportPeriod;
        public MiniPOS.Entity.Order Order
        {
            get => _order;
            set
            {
                // The setter also raises IsOffLine and CanStorno because both are computed from
                // the order.
                _order = value;
                RaisePropertyChanged(() => Order);
                RaisePropertyChanged(() => IsOffLine);
                RaisePropertyChanged(() => CanStorno);
            }
        }

        public SaleReceiptDetailViewModel(ISettingsService settingsService, IFiskalizacijaManager fiskalizacijaManager)
        {
            _settingsService = settingsService;
            _fiskalizacijaManager = fiskalizacijaManager;

            // Removes any registration this instance has under the same key before subscribing, so
            // the handler runs once per message.
            MessagingCenter.Unsubscribe<SelectDate>(this, Settings.SelectedDate);
            // On each SelectDate message under this key, the order date is replaced with the
            // chosen date and Ikof is cleared.
            MessagingCenter.Subscribe<SelectDate>(this, Settings.SelectedDate, (args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {

                    Task.Run(async () =>
                    {
                        IsBusy = true;
                        Order.OrderDate = DateTimeHelpers.GetDate(args.Date);
                        // With Ikof cleared, CanStorno returns false for this order.
                        Order.Ikof = null;
                        IsBusy = false;
                        // The order object is changed in place rather than through the setter, so
                        // only Order is notified here.
                        RaisePropertyChanged(() => Order);
                        await Task.FromResult(true);
                        IsBusy = false;

                    });
                });
            });
        }

        /// <summary>
        /// True when the order is flagged offline or has no Jikr. A null flag counts as false. For
        /// example, with IsOffLine null and Jikr empty the result is true.
        /// </summary>
        public bool IsOffLine
        {
            get
            {
                if (Order == null)
                    return false;

                if (_order.IsOffLine.GetValueOrDefault() || string.IsNullOrWhiteSpace(_order.Jikr))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// A storno needs all of these: the order is not already Stornirano, it has both Ikof and
        /// Jikr, it is not flagged offline, and its total is not negative. An order with TotalPrice
        /// -20 gives false, so a negative receipt cannot itself be reversed.
        /// </summary>
        public bool CanStorno
        {
            get
            {
                if (Order == null)
                    return false;

                if (_order.Stornirano || string.IsNullOrWhiteSpace(_order.Ikof) || _order.IsOffLine.GetValueOrDefault() || string.IsNullOrWhiteSpace(_order.Jikr))
                    return false;

                if (_order.TotalPrice < 0)
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Reads every stored settings record and deserializes the Data JSON of the first record of
        /// each type. When a type is missing, the current object is kept. When the service returns
        /// null, both current objects are kept.
        /// </summary>
        private async Task LoadSettings()
        {
            var settings = await _settingsService.GetAllSettingsAsync();
            if (settings != null)
            {
                var storeSettings = settings.FirstOrDefault(x => x.SettingType == (int)SettingType.StoreSetting);
                var printerSettings = settings.FirstOrDefault(x => x.SettingType == (int)SettingType.PrinterSetting);

                if (storeSettings != null)
                {
                    StoreSettings = JsonConvert.DeserializeObject<StoreSettings>(storeSettings.Data);
                }

                if (printerSettings != null)
                {
                    PrinterSettings = JsonConvert.DeserializeObject<PrinterSettings>(printerSettings.Data);
                }
            }
        }
        /// <summary>
        /// Accepts an OrderReportParameter, which also carries the report period, or a bare Order.
        /// Any other type leaves Order as it was, but settings load in every case.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            if (navigationData is OrderReportParameter navParams)
            {
                Order = navParams.Order;
                _selectReportPeriod = navParams.ReportPeriod;
            }
            if (navigationData is MiniPOS.Entity.Order order)
            {
                Order = order;
            }

            await LoadSettings();
            IsBusy = false;
        }

        public ICommand ToolbarSavePdfCommand => new Command(async () => await ToolbarSavePdfCommandAsync());

        /// <summary>
        /// Builds a portrait PDF with 50-point margins. It has a coloured header band with the
        /// order number and date, a buyer label with a rule under it, and a grid of the order
        /// lines. The document is then saved to memory and handed to the platform save service.
        /// </summary>
        private async Task ToolbarSavePdfCommandAsync()
        {

            //Create a new PDF document
            PdfDocument doc = new PdfDocument();
            doc.PageSettings.Orientation = PdfPageOrientation.Portrait;
            doc.PageSettings.Margins.All = 50;
            //Add a page to the document
            PdfPage page = doc.Pages.Add();
            //Create PDF graphics for the page
            PdfGraphics graphics = page.Graphics;
            // Only this rectangle's Bottom (10) is used, to place the band below it.
            RectangleF rect = new RectangleF(176, 0, 390, 10);

            PdfBrush brush1 = new PdfSolidBrush(new PdfColor(126, 151, 173));
            // The band starts at y = 10 + 90 = 100, spans the full client width and is 30 points
            // tall.
            rect = new RectangleF(0, rect.Bottom + 90, graphics.ClientSize.Width, 30);
            graphics.DrawRectangle(brush1, rect);

            PdfFont subHeadingFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 14);
            PdfTextElement element = new PdfTextElement("RAČUN " + _order.OrderNumber, subHeadingFont);
            element.Brush = PdfBrushes.White;

            // Draws the order number 10 points from the left edge and 8 points below the band top,
            // at y = 108.
            PdfLayoutResult result = element.Draw(page, new PointF(10, rect.Top + 8));

            string currentDate = "Datum: " + _order.OrderDateValue.ToString("dd.MM.yyyy");
            SizeF textSize = subHeadingFont.MeasureString(currentDate);
            // Right-aligns the date with 10 points of padding, on the same baseline as the order
            // number.
            PointF textPosition2 = new PointF(graphics.ClientSize.Width - textSize.Width - 10, result.Bounds.Y);

            graphics.DrawString(currentDate, subHeadingFont, element.Brush, textPosition2);

            PdfFont timesRoman = new PdfStandardFont(PdfFontFamily.TimesRoman, 10);
            PdfBrush solidBrush1 = new PdfSolidBrush(new PdfColor(126, 155, 203));


            element = new PdfTextElement("KUPAC ", timesRoman);
            element.Brush = solidBrush1;

            // Places the buyer label 25 points below the header text.
            result = element.Draw(page, new PointF(10, result.Bounds.Bottom + 25));

            PdfPen linePen = new PdfPen(new PdfColor(126, 151, 173), 0.70f);
            // The rule runs the full page width, 3 points below the label.
            PointF startPoint = new PointF(0, result.Bounds.Bottom + 3);
            PointF endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);

            // The grid builds its columns from the properties of this anonymous type: Name, Unit,
            // Quantity, TaxRate, Price and TotalPrice. Each detail needs a non-null Product and
            // Unit.
            var list = Order.OrderDetails.Select(x => new { x.Product.Name, Unit = x.Unit.Name, x.Quantity, x.TaxRate, Price = x.PriceStr, TotalPrice = x.TotalPriceStr });

            PdfGrid grid = new PdfGrid();
            ////Assign data source.
            grid.DataSource = list;


            PdfGridCellStyle styleNormal = new PdfGridCellStyle();
            styleNormal.Borders.All = PdfPens.White;

            //Creates new grid row
            PdfGridRow gridHeader = grid.Headers[0];

            //Sets the default style for the header row
            PdfGridCellStyle headerStyle = new PdfGridCellStyle();
            headerStyle.Borders.All = new PdfPen(new PdfColor(126, 151, 173));
            headerStyle.BackgroundBrush = new PdfSolidBrush(new PdfColor(126, 151, 173));
            headerStyle.TextBrush = PdfBrushes.White;

            headerStyle.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, 14f, PdfFontStyle.Regular);

            // The first two columns (name and unit) are text and are left-aligned. The other four
            // are numeric and are right-aligned.
            for (int c = 0; c < gridHeader.Cells.Count; c++)
            {
                if (c == 0 || c == 1)
                {
                    gridHeader.Cells[c].StringFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
                }
                else
                {
                    gridHeader.Cells[c].StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);
                }
            }
            gridHeader.ApplyStyle(headerStyle);

            styleNormal.Borders.Bottom = new PdfPen(new PdfColor(217, 217, 217), 0.70f);
            styleNormal.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, 12f);
            styleNormal.TextBrush = new PdfSolidBrush(new PdfColor(131, 130, 136));

            PdfGridLayoutFormat layoutFormat = new PdfGridLayoutFormat();
            // Paginate lets the grid continue onto new pages when the rows do not fit.
            layoutFormat.Layout = PdfLayoutType.Paginate;
            //Draw the layouted grid to the page
            grid.Draw(page, new RectangleF(new PointF(0, result.Bounds.Bottom + 40), new SizeF(graphics.ClientSize.Width, graphics.ClientSize.Height - 100)), layoutFormat);

            MemoryStream stream = new MemoryStream();
            //Save the document to the stream
            doc.Save(stream);
            //Close the document
            doc.Close(true);

            // The file is named from the order's Broj and the store's TcrCode, so a missing
            // TcrCode leaves that part empty.
            await DependencyService.Get<ISave>().SaveAndView(string.Format("Racun_{0}_{1}.pdf", _order.Broj, StoreSettings.TcrCode) , "application/pdf", stream);

        }


        public ICommand StornoCommand => new Command(async () => await StornoOrderAsync());

        /// <summary>
        /// Repeats the CanStorno checks except the negative-total test. It then asks for two
        /// confirmations before calling the fiscalization manager, and prints the result.
        /// </summary>
        private async Task StornoOrderAsync()
        {
            if (Order == null)
                return;
            if (_order.Stornirano || string.IsNullOrWhiteSpace(_order.Ikof) || _order.IsOffLine.GetValueOrDefault() || string.IsNullOrWhiteSpace(_order.Jikr))
                return;

            if (!await DialogService.ShowConfirmedAsync("Da li želite Storno Računa", AppResources.Warning, AppResources.Ok, AppResources.Cancel))
                return;
            if (!await DialogService.ShowConfirmedAsync("Da li ste 100% sigurni da želite Storno Računa", AppResources.Warning, AppResources.Ok, AppResources.Cancel))
                return;

            IsBusy = true;
            try
            {
                // The manager is given the current store settings before the storno call, so
                // LoadSettings must have run first.
                _fiskalizacijaManager.InitSettings(StoreSettings);
                var storniran = await _fiskalizacijaManager.StornoAsync(_order);
                // Order is replaced only when a non-null order with a different Id comes back.
                // Otherwise the original order stays in place and is printed.
                if (storniran != null && storniran.Id != _order.Id)
                {
                    // Going through the setter refreshes IsOffLine and CanStorno for the new
                    // order.
                    Order = storniran;
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // On any exception the error message is shown and the method returns without
                // printing.
                await DialogService.ShowAlertAsync("Neispravna fiskalizacija storna: " + ex.Message, "Greška kod storniranja", AppResources.DialogOk);
                return;
            }

            // Printing follows every storno call that does not throw. A replaced order with a
            // negative total prints with the Storno header from PrintBill.
            await PrintBill();
            IsBusy = false;
        }


        public ICommand OrderDateCommand => new Command(async () => await ChangeOrderDate());
        /// <summary>
        /// The date can be changed only before the order has a Jikr. The popup receives the current
        /// date as its starting value.
        /// </summary>
        private async Task ChangeOrderDate()
        {
            if (string.IsNullOrWhiteSpace(Order.Jikr))
                await NavigationService.NavigateToPopupAsync<PopupSelectDateViewModel>(Order.OrderDateValue);
        }

        public ICommand FiscalizeCommand => new Command(async () => await FiscalizeAsync());

        /// <summary>
        /// Asks for confirmation first, then refuses orders that already have a Jikr. Fiscalization
        /// results are copied onto the order object in place.
        /// </summary>
        private async Task FiscalizeAsync()
        {
            if (!await DialogService.ShowConfirmedAsync("Fiskalizacija Računa", AppResources.Warning, AppResources.Ok, AppResources.Cancel))
                return;
            try
            {
                if (Order == null)
                    return;

                if (!string.IsNullOrWhiteSpace(_order.Jikr))
                {
                    await DialogService.ShowAlertAsync("Račun je već fiskalizovan", "Upozorenje", "Ok");
                    return;
                }

                IsBusy = true;
                var responseFiscalize = await _fiskalizacijaManager.FiskalizujAsync(_order);

                if (responseFiscalize != null)
                {
                    Order.Ikof = responseFiscalize.Ikof;
                    Order.Jikr = responseFiscalize.Jikr;
                    // A successful response clears the offline flag, so IsOffLine becomes false
                    // once Jikr is filled.
                    Order.IsOffLine = false;
                    // These raises are needed because the order was changed without going through
                    // the setter.
                    RaisePropertyChanged(() => Order);
                    RaisePropertyChanged(() => IsOffLine);
                    RaisePropertyChanged(() => CanStorno);
                }

                IsBusy = false;
            }
            catch (FiskalizacijaException ex)
            {
                // Fiscalization errors get the Warning title. Any other exception below gets a
                // generic title, and both messages start with ErrorSendingDataToEfi.
                await DialogService.ShowAlertAsync(AppResources.ErrorSendingDataToEfi + " \n" + ex.Message, AppResources.Warning, "Ok");
            }
            catch (Exception ex)
            {

                await DialogService.ShowAlertAsync(AppResources.ErrorSendingDataToEfi + " \n" + ex.Message, "Greška", "Ok");

            }

            // Resets the busy flag after either catch path, since those paths skip the reset
            // inside the try.
            IsBusy = false;
        }



        public ICommand ToolbarPrintCommand => new Command(async () => await ToolbarPrintCommandAsync());

        public IMapper Mapper { get; }

        /// <summary>
        /// When confirmation is enabled the user must accept before printing, and exceptions from
        /// printing are reported to App Center Crashes with the session's app info. Without
        /// confirmation, PrintBill is awaited directly.
        /// </summary>
        async Task ToolbarPrintCommandAsync()
        {
            if (PrinterSettings.IsEnableConfirmBeforePrint)
            {
                if (await DialogService.ShowConfirmedAsync(AppResources.ConfirmPrintOut, AppResources.LegalInfo, "OK", "Cancel"))
                {
                    IsBusy = true;
                    try
                    {
                        await PrintBill();
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, GlobalSettings.Sesija.GetAppInfo());
                    }
                    IsBusy = false;
                }
            }
            else
            {
                IsBusy = true;
                await PrintBill();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Maps the order, its payments and the store settings into a BillInfo. The bill is marked
        /// as a duplicate by default, and Demo switches the software code to the demo constant.
        /// InvOrdNum takes Broj for cash orders and BrojNoCash otherwise.
        /// </summary>
        private async Task PrintBill()
        {
            IsBusy = true;
            var isTestModeEnable = StoreSettings?.Demo ?? false;
            var bill = new BillInfo
            {
                Products = Order.OrderDetails.Select(x => new ProductInSaleOrderDto
                {
                    Name = x.Product.Name,
                    Quantity = x.Quantity,
                    Price = x.Price,
                    Discount = x.Discount,
                    TaxRate = x.TaxRate,
                    TaxId = x.TaxId
                }).ToList(),
                OrderDate = Order.OrderDateValue,
                DeductMoney = Order.Discount,
                Duplikat = true,
                Demo = isTestModeEnable,
                OperaterCode = Order.OperaterCode,
                OperaterName = Order.Creator,
                ShopInfo = new ShopInfo
                {
                    CompanyName = StoreSettings?.CompanyName,
                    CompanyAddress = StoreSettings?.CompanyAddress,
                    ShopName = StoreSettings?.StoreName,
                    ShopAddress = StoreSettings?.StoreAddress,
                    PhoneNumber = StoreSettings?.Mobile,
                    TaxNumber = StoreSettings?.TaxNumber,
                    BusinessUnitCode = StoreSettings?.BusinessUnitCode,
                    TcrCode = StoreSettings?.TcrCode
                },
                ReceiptHeader = PrinterSettings.SaleOrderHeader,
                ReceiptFooter = PrinterSettings.SaleOrderFooter,
                PrinterSettings = PrinterSettings,
                Jikr = Order.Jikr,
                Ikof = Order.Ikof,
                OrderNo = Order.OrderNumber,
                InvOrdNum = Order.Cash ? Order.Broj : Order.BrojNoCash,
                SoftwareCode = isTestModeEnable ? FiskalKonstante.SoftwareCodeDemo : FiskalKonstante.SoftwareCode,
                PayInfos = Order.OrderPayments.Select(x => new PayInfo
                {
                    Amt = (decimal)x.Amount,
                    Type = (PaymentMethodEnum)x.PaymentType
                }).ToList()
            };
            // Buyer details are added only when at least one payment is of the Transaction type.
            // With no Customer, all buyer fields are null.
            if (bill.PayInfos.Any(x => x.Type == PaymentMethodEnum.Transaction))
            {
                bill.BuyerInfo = new BuyerInfo
                {
                    Name = Order.Customer?.Name,
                    Pib = Order.Customer?.TaxNumber,
                    Town = Order.Customer?.Town,
                    Address = Order.Customer?.Address,
                };

            }

            // A negative total is printed as a non-duplicate receipt, and the configured header is
            // replaced with "Storno".
            if (Order.TotalPrice < 0)
            {
                bill.Duplikat = false;
                bill.ReceiptHeader = "Storno";
            }
            // Network printers receive the IP address and port from PrinterSettings along with the
            // bill.
            if (PrinterSettings.ConnectionType == ConnectionType.Network)
            {
                var printer = DependencyService.Get<IPrinterNetwork>();
                printer.Init(PrinterSettings);
                var printResult = await printer.Print(PrinterSettings.IpAddress, PrinterSettings.Port, bill);
                if (!printResult)
                {
                    await DialogService.ShowAlertAsync("Nije moguće štampati, greška " + printer.Greska, "Greška kod štampe", "Ok");
                }
            }
            else
            if (PrinterSettings.ConnectionType == ConnectionType.SerialPort)
            {
                var printer = DependencyService.Get<IPrinterSerialPort>();
                // Only the serial path blanks the software code and the business unit code, after
                // the bill has been built.
                bill.SoftwareCode = "";
                bill.ShopInfo.BusinessUnitCode = "";
                printer.Init(PrinterSettings);
                var printResult = await printer.Print(PrinterSettings.DefaultDevice, bill);
                if (!printResult)
                {
                    await DialogService.ShowAlertAsync("Nije moguće štampati, greška " + printer.Greska, "Greška kod štampe", "Ok");
                }
            }
            else
            {
                // The Bluetooth path needs a default device. Without one, the user is alerted and
                // sent to printer selection, and nothing is printed.
                if (string.IsNullOrWhiteSpace(PrinterSettings?.DefaultDevice))
                {
                    await DialogService.ShowAlertAsync("Nije izabran štampač", AppResources.Warning, "OK");
                    await NavigationService.NavigateToAsync<ReceiptPrinterViewModel>();
                    return;
                }

                IMPosBluetooth printer = App.BluetoothAdapter;

                if (!printer.IsBluetoothTurnOn)
                {
                    // Tries to switch Bluetooth on. If the adapter is still off at the check
                    // below, the method ends without printing or showing a message.
                    printer.Enable();
                }

                if (printer.IsBluetoothTurnOn)
                {
                    printer.Init(PrinterSettings);
                    // A false result from the Bluetooth printer shows the generic PrintError text
                    // rather than a printer-specific error.
                    var printResult = await printer.Print(PrinterSettings?.DefaultDevice, bill);
                    if (!printResult)
                    {
                        await DialogService.ShowAlertAsync(AppResources.PrintError, AppResources.Warning, "OK");
                    }
                }
            }
        }
    }
}
