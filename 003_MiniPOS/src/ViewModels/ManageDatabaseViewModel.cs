/*
 * Serves the database page with three jobs: file backup and restore through the platform
 * IBackupRestore service, opening the export popup, and importing the workbook that popup writes.
 * RestoreDbAsync does nothing until a backup name is known, either from LoadData or from a backup
 * made in this session. The import reads every sheet before writing anything. It imports
 * categories, units, suppliers and customers first, then reloads them so products can be linked to
 * them by name, and it reports the outcome as an ImportStatus.
 */
using ClosedXML.Excel;
using DataModel.DTO.Imports;
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Infrastructure;
using MiniPOS.Interfaces;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using System;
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
    /// Backup and restore of the database file, and Excel import/export of the master data
    /// through the workbook that ExportDataPopupViewModel writes.
    /// </summary>
    public class ManageDatabaseViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IUnitService _unitService;
        private readonly ICustomerService _customerService;
        private readonly ISupplierService _supplierService;
        /// <summary>
        /// Bare file name of the backup that a restore will use; null when none has been found.
        /// </summary>
        private string _lastBackup;

        public ManageDatabaseViewModel(IProductService productService, ICategoryService categoryService, IUnitService unitService,
                                       ICustomerService customerService, ISupplierService supplierService)
        {
            _productService = productService;
            _categoryService = categoryService;
            _unitService = unitService;
            _customerService = customerService;
            _supplierService = supplierService;
        }

        /// <summary>
        /// Finds the newest backup ("dldpos_*.db") beside the database.
        /// </summary>
        public Task LoadData()
        {
            // Backup names carry a fixed-width year-to-second stamp, so descending string order
            // puts the newest first; no match leaves the field null.
            _lastBackup = Directory.GetFiles(DbContext.LocalFilePath, "dldpos_*.db").OrderByDescending(x => x).Select(Path.GetFileName).FirstOrDefault();
            return Task.CompletedTask;
        }

        public ICommand BackupDbCommand => new Command(async () => await BackupDbAsync());
        async Task BackupDbAsync()
        {
            // Local time to the second, so two backups made in the same second get the same name.
            var backupName = $"dldpos_{DateTime.Now:yyyyMMddHHmmss}.db";
            // BackupDb gets the target name first and the source name second; the field is updated
            // only when it reports success.
            if (await DependencyService.Get<IBackupRestore>().BackupDb(backupName, DbContext.DB_NAME))
            {
                _lastBackup = backupName;
                await DialogService.ShowAlertAsync(backupName, AppResources.DBBackup, "OK");
            }
            else
                await DialogService.ShowAlertAsync(AppResources.BackupError, AppResources.Warning, "OK");
        }

        public ICommand RestoreDbCommand => new Command(async () => await RestoreDbAsync());
        async Task RestoreDbAsync()
        {
            // Returns without asking when no backup is known, and without copying when the user
            // cancels.
            if (_lastBackup == null || !await DialogService.ShowConfirmedAsync(_lastBackup, AppResources.DBRestore, "OK", AppResources.Cancel))
                return;
            // Restores with the same BackupDb call and the arguments reversed, copying the backup
            // onto the database name.
            await DependencyService.Get<IBackupRestore>().BackupDb(DbContext.DB_NAME, _lastBackup);
        }

        public ICommand ExportDataToExcelCommand => new Command(async () => await NavigationService.NavigateToPopupAsync<ExportDataPopupViewModel>());

        /// <summary>
        /// Reads the exported workbook back: every sheet found is added to its table.
        /// </summary>
        public async Task<ImportStatus> ImportDataFromExcelAsync()
        {
            var path = Path.Combine(DbContext.LocalFilePath, ExportDataPopupViewModel.EXCEL_FILE_NAME);
            // A missing file and an unreadable workbook are reported as different statuses.
            if (!File.Exists(path))
                return ImportStatus.FileError;
            XLWorkbook workbook;
            try
            {
                workbook = new XLWorkbook(path);
            }
            catch (Exception)
            {
                return ImportStatus.InValidFile;
            }
            using (workbook)
            {
                try
                {
                    // Each imported row gets a fresh Guid string as its id; ids are never read
                    // from the file.
                    var categories = ReadSheet<CategoryImportDto>(workbook, "Categories").Select(x => new Category { Id = NewId(), Name = x.CategoryName, Description = x.Notes }).ToList();
                    var units = ReadSheet<UnitImportDto>(workbook, "Units").Select(x => new Entity.Unit { Id = NewId(), Name = x.UnitName, Description = x.Notes }).ToList();
                    var suppliers = ReadSheet<SupplierImportDto>(workbook, "Suppliers").Select(x => new Supplier
                    {
                        Id = NewId(), Name = x.Name, Code = x.Code, PhoneNumber = x.Mobile, Email = x.Email, Address = x.Address,
                        TaxNumber = x.TaxNumber, Descriptions = x.Notes, IsDefault = x.Default == "Y" ? 1 : 0
                    }).ToList();
                    var customers = ReadSheet<CustomerImportDto>(workbook, "Customers").Select(x => new Customer
                    {
                        Id = NewId(), Code = x.CustomerCode, Name = x.CustomerName, PhoneNumber = x.Mobile, Email = x.Email, Address = x.Address,
                        TaxNumber = x.TaxNumber, DiscountRate = x.DiscountRate, Descriptions = x.Notes
                    }).ToList();
                    var products = ReadSheet<ProductImportDto>(workbook, "Products");
                    // Products are checked before any table is written, so one row without a code
                    // or a name stops the whole import with nothing saved.
                    if (products.Any(x => string.IsNullOrWhiteSpace(x.ProductCode) || string.IsNullOrWhiteSpace(x.ProductName)))
                        return ImportStatus.ValidationFail;

                    await _categoryService.ImportCategoryAsync(categories);
                    await _unitService.ImportUnitAsync(units);
                    await _supplierService.ImportSupplierAsync(suppliers);
                    await _customerService.ImportCustomerAsync(customers);

                    // Reloaded after the imports so products can link to rows just added as well
                    // as to older ones.
                    var allCategories = await _categoryService.GetAllCategoryAsync(x => true);
                    var allUnits = await _unitService.GetAllUnitAsync(x => true);
                    var allSuppliers = await _supplierService.GetAllSupplierAsync(x => true);
                    // Links are made by exact name and the first match wins; an unmatched or empty
                    // name leaves the id null.
                    await _productService.ImportProductAsync(products.Select(x => new Product
                    {
                        Id = NewId(), Code = x.ProductCode, Name = x.ProductName, PurchasePrice = x.PurchasePrice, Price = x.Price,
                        MinQuantity = x.MinQuantity, TaxRate = x.TaxRate,
                        CategoryId = allCategories.FirstOrDefault(c => c.Name == x.Category)?.Id,
                        UnitId = allUnits.FirstOrDefault(u => u.Name == x.Unit)?.Id,
                        SupplierId = allSuppliers.FirstOrDefault(s => s.Name == x.SupplierName)?.Id
                    }).ToList());
                }
                catch (FormatException)
                {
                    // A cell text that Convert.ChangeType cannot parse as its property's type,
                    // such as "abc" for a price, ends up here; no other exception type is caught.
                    return ImportStatus.ValidationFail;
                }
            }
            return ImportStatus.Success;
        }

        static string NewId() => Guid.NewGuid().ToString();

        /// <summary>
        /// Rows of a sheet, columns matched by the DisplayName headers; an absent sheet gives none.
        /// </summary>
        static List<T> ReadSheet<T>(XLWorkbook workbook, string name) where T : new()
        {
            var result = new List<T>();
            // A missing sheet gives an empty list, so a workbook with only some of the tables
            // still imports.
            if (!workbook.TryGetWorksheet(name, out var sheet))
                return result;
            var properties = typeof(T).GetProperties();
            // Maps header text to column number; two header cells with the same text make
            // ToDictionary throw an ArgumentException.
            var headers = sheet.Row(1).CellsUsed().ToDictionary(c => c.GetString(), c => c.Address.ColumnNumber);
            // RowsUsed leaves out fully empty rows, and the first used row is taken as the header
            // and skipped.
            foreach (var row in sheet.RowsUsed().Skip(1))
            {
                var item = new T();
                foreach (var property in properties)
                {
                    var header = property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? property.Name;
                    // Properties without a matching column, and empty cells, keep the DTO's
                    // default value.
                    if (!headers.TryGetValue(header, out var column))
                        continue;
                    var text = row.Cell(column).GetString();
                    if (string.IsNullOrEmpty(text))
                        continue;
                    var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    // Parsed with the invariant culture, so decimals must use a dot; a nullable
                    // property is converted to its underlying type.
                    property.SetValue(item, Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture));
                }
                result.Add(item);
            }
            return result;
        }
    }
}
