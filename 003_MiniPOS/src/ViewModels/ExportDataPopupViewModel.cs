/*
 * Builds an Excel workbook of the master data the user ticked and hands it to the platform share
 * sheet. OkCommandAsync refuses to run while NumberOfSheets is zero or less. It then loads each
 * ticked table through its service, maps the rows to the matching import DTO and writes them with
 * AddSheet. The file goes to the database folder under EXCEL_FILE_NAME, the same path that
 * ManageDatabaseViewModel.ImportDataFromExcelAsync reads, and the sheet names used here are the
 * names that the import looks for.
 */
using ClosedXML.Excel;
using DataModel.DTO.Imports;
using MiniPOS.Interfaces;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Popup that writes the ticked tables to one Excel workbook, a sheet per table, with the
    /// column headers of the import rows, so the same file can be imported again.
    /// </summary>
    public class ExportDataPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared with ManageDatabaseViewModel, so changing it changes the file the import reads.
        /// </summary>
        public const string EXCEL_FILE_NAME = "dldpos_data.xlsx";

        /// <summary>
        /// Only checked against zero before the export; the flags below decide which sheets are
        /// written.
        /// </summary>
        private int _numberOfSheets;
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IUnitService _unitService;
        private readonly ICustomerService _customerService;
        private readonly ISupplierService _supplierService;

        public ExportDataPopupViewModel(IProductService productService, ICategoryService categoryService, IUnitService unitService,
                                        ICustomerService customerService, ISupplierService supplierService)
        {
            _productService = productService;
            _categoryService = categoryService;
            _unitService = unitService;
            _customerService = customerService;
            _supplierService = supplierService;
        }

        public int NumberOfSheets
        {
            get { return _numberOfSheets; }
            set
            {
                _numberOfSheets = value;
                RaisePropertyChanged(() => NumberOfSheets);
            }
        }

        /// <summary>
        /// Plain auto-properties without change notification; each one that is true adds one sheet.
        /// </summary>
        public bool AllowExportProducts { get; set; }
        public bool AllowExportCategories { get; set; }
        public bool AllowExportUnits { get; set; }
        public bool AllowExportCustomers { get; set; }
        public bool AllowExportSuppliers { get; set; }

        public ICommand OkCommand => new Command(async () => await OkCommandAsync());
        async Task OkCommandAsync()
        {
            // Zero or a negative count shows a warning and writes no file.
            if (NumberOfSheets <= 0)
            {
                await DialogService.ShowAlertAsync(AppResources.SelectExportTable, AppResources.Warning, "OK");
                return;
            }

            IsBusy = true;
            var path = Path.Combine(Infrastructure.DbContext.LocalFilePath, EXCEL_FILE_NAME);
            using (var workbook = new XLWorkbook())
            {
                // Supplier, category and unit are written by name so the import can link them
                // again by name; a product without one of them has a null value in that column.
                if (AllowExportProducts)
                    AddSheet(workbook, "Products", (await _productService.GetProductWithChildrenAsync(x => true)).Select(x => new ProductImportDto
                    {
                        ProductCode = x.Code, ProductName = x.Name, SupplierName = x.Supplier?.Name, Category = x.Category?.Name,
                        Unit = x.Unit?.Name, PurchasePrice = x.PurchasePrice, Price = x.Price, MinQuantity = x.MinQuantity, TaxRate = x.TaxRate
                    }));
                if (AllowExportCategories)
                    AddSheet(workbook, "Categories", (await _categoryService.GetAllCategoryAsync(x => true)).Select(x => new CategoryImportDto { CategoryName = x.Name, Notes = x.Description }));
                if (AllowExportUnits)
                    AddSheet(workbook, "Units", (await _unitService.GetAllUnitAsync(x => true)).Select(x => new UnitImportDto { UnitName = x.Name, Notes = x.Description }));
                // The float discount rate is cast to int?, which drops the fraction toward zero,
                // so 12.5 becomes 12.
                if (AllowExportCustomers)
                    AddSheet(workbook, "Customers", (await _customerService.GetAllCustomerAsync(x => true)).Select(x => new CustomerImportDto
                    {
                        CustomerCode = x.Code, CustomerName = x.Name, Mobile = x.PhoneNumber, Email = x.Email, Address = x.Address,
                        TaxNumber = x.TaxNumber, DiscountRate = (int?)x.DiscountRate, Notes = x.Descriptions
                    }));
                // IsDefault 1 is written as "Y" and anything else as "N", the values the import
                // turns back into 1 and 0.
                if (AllowExportSuppliers)
                    AddSheet(workbook, "Suppliers", (await _supplierService.GetAllSupplierAsync(x => true)).Select(x => new SupplierImportDto
                    {
                        Name = x.Name, Code = x.Code, Mobile = x.PhoneNumber, Email = x.Email, Address = x.Address,
                        TaxNumber = x.TaxNumber, Notes = x.Descriptions, Default = x.IsDefault == 1 ? "Y" : "N"
                    }));
                // Saved only after all sheets are added; a table whose flag is false has no sheet
                // at all.
                workbook.SaveAs(path);
            }
            IsBusy = false;

            // The popup closes before sharing, and the share step gets the path just saved.
            await PopupNavigation.Instance.PopAsync(true);
            await DependencyService.Get<IShareFile>().Show(AppResources.ExportExcel, EXCEL_FILE_NAME, path);
        }

        public ICommand CancelCommand => new Command(async () => await PopupNavigation.Instance.PopAsync(true));

        /// <summary>
        /// Writes one sheet: the DisplayName of each property as header, then a row per item.
        /// </summary>
        static void AddSheet<T>(XLWorkbook workbook, string name, IEnumerable<T> rows)
        {
            // Each table adds at most one sheet, so every name is used once per workbook.
            var sheet = workbook.Worksheets.Add(name);
            // Columns follow the order GetProperties returns; the import matches columns by header
            // text, so it does not depend on that order.
            var properties = typeof(T).GetProperties();
            for (int c = 0; c < properties.Length; c++)
                sheet.Cell(1, c + 1).Value = properties[c].GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? properties[c].Name;
            // Row 1 holds the headers, so data starts at row 2; an empty list leaves a sheet with
            // headers only.
            int r = 2;
            foreach (var row in rows)
            {
                for (int c = 0; c < properties.Length; c++)
                    sheet.Cell(r, c + 1).Value = XLCellValue.FromObject(properties[c].GetValue(row));
                r++;
            }
        }
    }
}
