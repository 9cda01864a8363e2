/*
 * Drives the supplier form in add and edit mode. InitializeAsync copies a Supplier passed as
 * navigation data into the bound fields and remembers it. AddSupplier_SaveAsync checks required
 * fields, email format and code uniqueness, then writes the fields onto the remembered or a new
 * Supplier and updates or inserts it through the supplier service. Edits close the page, while
 * adds clear the form for the next entry.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// View model for the add/edit supplier page. It switches to edit mode when a Supplier is
    /// passed as navigation data.
    /// </summary>
    public class AddSupplierViewModel : ViewModelBase
    {
        private readonly ISupplierService _supplierService;

        /// <summary>
        /// Null means add mode; InitializeAsync sets it when a Supplier arrives as navigation data.
        /// </summary>
        private Supplier _supplier;
        private string _supplierName;
        private string _supplierCode;
        private string _supplierPhoneNumber;
        private string _supplierEmail;
        private string _supplierAddress;
        private string _supplierTaxNumber;
        private string _supplierDescriptions;
        /// <summary>
        /// Bound by the view to mark each field in error; only the save sets them.
        /// </summary>
        private bool _isSupplierNameInValid, _isSupplierCodeInValid, _isEmailInValid;

        public AddSupplierViewModel(ISupplierService supplierService)
        {
            _supplierService = supplierService;
        }

        public string SupplierName
        {
            get => _supplierName;
            set { _supplierName = value; RaisePropertyChanged(() => SupplierName); }
        }

        public string SupplierCode
        {
            get => _supplierCode;
            set { _supplierCode = value; RaisePropertyChanged(() => SupplierCode); }
        }

        public string SupplierPhoneNumber
        {
            get => _supplierPhoneNumber;
            set { _supplierPhoneNumber = value; RaisePropertyChanged(() => SupplierPhoneNumber); }
        }

        public string SupplierEmail
        {
            get => _supplierEmail;
            set { _supplierEmail = value; RaisePropertyChanged(() => SupplierEmail); }
        }

        public string SupplierAddress
        {
            get => _supplierAddress;
            set { _supplierAddress = value; RaisePropertyChanged(() => SupplierAddress); }
        }

        public string SupplierTaxNumber
        {
            get => _supplierTaxNumber;
            set { _supplierTaxNumber = value; RaisePropertyChanged(() => SupplierTaxNumber); }
        }

        public string SupplierDescriptions
        {
            get => _supplierDescriptions;
            set { _supplierDescriptions = value; RaisePropertyChanged(() => SupplierDescriptions); }
        }

        public bool IsSupplierNameInValid
        {
            get { return _isSupplierNameInValid; }
            set { _isSupplierNameInValid = value; RaisePropertyChanged(() => IsSupplierNameInValid); }
        }

        public bool IsSupplierCodeInValid
        {
            get { return _isSupplierCodeInValid; }
            set { _isSupplierCodeInValid = value; RaisePropertyChanged(() => IsSupplierCodeInValid); }
        }

        public bool IsEmailInValid
        {
            get { return _isEmailInValid; }
            set { _isEmailInValid = value; RaisePropertyChanged(() => IsEmailInValid); }
        }

        public ICommand AddSupplier_DiscardCommand => new Command(async () => await NavigationService.RemoveLastFromBackStackAsync());

        public ICommand AddSupplier_SaveCommand => new Command(async () => await AddSupplier_SaveAsync());

        public async Task AddSupplier_SaveAsync()
        {
            // All three flags are computed before returning, so every error shows at once. An
            // empty email is allowed; only a non-empty one must match Settings.EmailRegex.
            IsSupplierCodeInValid = string.IsNullOrEmpty(SupplierCode);
            IsSupplierNameInValid = string.IsNullOrEmpty(SupplierName);
            IsEmailInValid = !string.IsNullOrEmpty(SupplierEmail) && !Settings.EmailRegex.IsMatch(SupplierEmail);
            if (IsSupplierCodeInValid || IsSupplierNameInValid || IsEmailInValid)
            {
                return;
            }
            // The duplicate check skips the edited supplier's own Id, so saving an edit with an
            // unchanged code passes. In add mode id is null, and any stored supplier with that
            // code blocks the save. The predicate has no Deleted filter, so a code held by a
            // supplier flagged deleted also blocks it.
            string id = _supplier?.Id;
            IsSupplierCodeInValid = await _supplierService.GetSupplierAsync(x => x.Code == SupplierCode && x.Id != id) != null;
            if (IsSupplierCodeInValid)
            {
                return;
            }

            IsBusy = true;
            bool isEditMode = _supplier != null;
            // A new supplier gets a fresh key, and an edit writes every field onto the remembered
            // instance.
            var supplier = _supplier ?? new Supplier { Id = Generator.GenerateKey() };
            supplier.Name = SupplierName;
            supplier.Code = SupplierCode;
            supplier.PhoneNumber = SupplierPhoneNumber;
            supplier.Email = SupplierEmail;
            supplier.Address = SupplierAddress;
            supplier.TaxNumber = SupplierTaxNumber;
            supplier.Descriptions = SupplierDescriptions;
            if (isEditMode)
            {
                // Only edits stamp the user and date, then close the page.
                supplier.UpdatedBy = GlobalSettings.User?.Id;
                supplier.UpdatedDate = DateTimeHelpers.GetDate();
                await _supplierService.UpdateSupplierAsync(supplier);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            else
            {
                await _supplierService.InsertSupplierAsync(supplier);
                // In add mode the page stays open with every text field cleared. The error flags
                // keep their last values, which are all false after a successful save.
                SupplierName = SupplierCode = SupplierPhoneNumber = SupplierEmail = SupplierAddress = SupplierTaxNumber = SupplierDescriptions = string.Empty;
            }
            IsBusy = false;
            DialogService.ShowToast(AppResources.UpdateSuccess, 3000);
        }

        public override Task InitializeAsync(object navigationData)
        {
            // The title is the same in both modes.
            PageTitle = AppResources.SuppliersTitle;
            // Any other navigation data, or none, leaves the form empty in add mode.
            if (navigationData is Supplier supplier)
            {
                _supplier = supplier;
                SupplierName = supplier.Name;
                SupplierCode = supplier.Code;
                SupplierPhoneNumber = supplier.PhoneNumber;
                SupplierEmail = supplier.Email;
                SupplierAddress = supplier.Address;
                SupplierTaxNumber = supplier.TaxNumber;
                SupplierDescriptions = supplier.Descriptions;
            }
            // Nothing is awaited, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
