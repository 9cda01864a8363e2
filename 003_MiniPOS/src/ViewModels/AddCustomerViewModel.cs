/*
 * Backs a Xamarin.Forms page for creating or editing a customer. InitializeAsync picks the mode: a
 * Customer passed as navigation data turns on edit mode, keeps that instance and copies its values
 * into the bindable properties; anything else prefills a new-customer form with the service's next
 * code and the first type and organization unit. The save command runs Validate, which checks
 * required fields, the email format and that the code is unique. Edit mode then writes the form
 * back onto the kept instance, updates it and navigates back, while insert mode builds a new
 * Customer, inserts it and clears the form for the next entry.
 */
using DldPos.EscPos.DataModel.Helpers;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Transactions;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class AddCustomerViewModel : ViewModelBase
    {
        private readonly ICustomerService _customerService;

        /// <summary>
        /// Initial value of _birthDate for every instance; ResetForm does not restore it.
        /// </summary>
        private static DateTime DefaultBirthDate = new DateTime(1980, 1, 1);
        /// <summary>
        /// Set only by InitializeAsync when the navigation data is a Customer; it switches Save
        /// between update and insert and changes the duplicate-code query in Validate.
        /// </summary>
        private bool _isEditMode;
        /// <summary>
        /// The customer being edited, held by reference so ConvertBackModelToEntity changes the
        /// same object that UpdateCustomerAsync receives; it stays null in insert mode.
        /// </summary>
        private Customer _customer;
        private OrganizationUnitViewModel _selectedOrganizationUnit;
        private bool _isDefault;

        private CustomerTypeViewModel _selectedCustomerType;

        private DiscountRateViewModel _selectedDiscountRate;

        private string _customerName;

        private string _customerPhoneNumber;

        private string _customerEmail;

        private string _customerAddress;

        private string _customerTown;

        private string _customerTaxNumber;

        private string _customerDescriptions;

        private string _customerCode;

        private bool _isCustomerNameInValid, _isCustomerCodeInValid, _isMobileInValid, _isEmailInValid, _isBirthDateInValid;

        /// <summary>
        /// Each collection copies the items cached in Settings when the view model is built, so
        /// later changes to the cached lists do not reach an already open form.
        /// </summary>
        private ObservableCollection<OrganizationUnitViewModel> _organizationUnits = new ObservableCollection<OrganizationUnitViewModel>(Settings.OrganizationUnits);


        private ObservableCollection<CustomerTypeViewModel> _customerTypes = new ObservableCollection<CustomerTypeViewModel>(Settings.CustomerTypes);

        private ObservableCollection<DiscountRateViewModel> _discountRates = new ObservableCollection<DiscountRateViewModel>(Settings.DiscountRates);

        private DateTime _birthDate = DefaultBirthDate;
        /// <summary>
        /// InitializeAsync sets this to false in edit mode; in insert mode it stays true.
        /// </summary>
        private bool _allowEdit = true;

        public AddCustomerViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
        }

        public OrganizationUnitViewModel SelectedOrganizationUnit
        {
            get { return _selectedOrganizationUnit; }
            set
            {
                _selectedOrganizationUnit = value;
                RaisePropertyChanged(() => SelectedOrganizationUnit);
            }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                _isDefault = value;
                RaisePropertyChanged(() => IsDefault);
            }
        }

        public bool AllowEdit
        {
            get { return _allowEdit; }
            set
            {
                _allowEdit = value;
                RaisePropertyChanged(() => AllowEdit);
            }
        }

        public ObservableCollection<OrganizationUnitViewModel> OrganizationUnits
        {
            get { return _organizationUnits; }
            set
            {
                _organizationUnits = value;
                RaisePropertyChanged(() => OrganizationUnits);
            }
        }

        public CustomerTypeViewModel SelectedCustomerType
        {
            get { return _selectedCustomerType; }
            set
            {
                _selectedCustomerType = value;
                RaisePropertyChanged(() => SelectedCustomerType);
            }
        }

        public ObservableCollection<CustomerTypeViewModel> CustomerTypes
        {
            get { return _customerTypes; }
            set
            {
                _customerTypes = value;
                RaisePropertyChanged(() => CustomerTypes);
            }
        }

        public DiscountRateViewModel SelectedDiscountRate
        {
            get { return _selectedDiscountRate; }
            set
            {
                _selectedDiscountRate = value;
                RaisePropertyChanged(() => SelectedDiscountRate);
            }
        }

        public ObservableCollection<DiscountRateViewModel> DiscountRates
        {
            get { return _discountRates; }
            set
            {
                _discountRates = value;
                RaisePropertyChanged(() => DiscountRates);
            }
        }

        public string CustomerName
        {
            get => _customerName;
            set
            {
                _customerName = value;
                RaisePropertyChanged(() => CustomerName);
            }
        }

        public string CustomerPhoneNumber
        {
            get => _customerPhoneNumber;
            set
            {
                _customerPhoneNumber = value;
                RaisePropertyChanged(() => CustomerPhoneNumber);
            }
        }

        public string CustomerEmail
        {
            get => _customerEmail;
            set
            {
                _customerEmail = value;
                RaisePropertyChanged(() => CustomerEmail);
            }
        }

        public string CustomerAddress
        {
            get => _customerAddress;
            set
            {
                _customerAddress = value;
                RaisePropertyChanged(() => CustomerAddress);
            }
        }

        public string CustomerTown
        {
            get => _customerTown;
            set
            {
                _customerTown = value;
                RaisePropertyChanged(() => CustomerTown);
            }
        }

        public string CustomerTaxNumber
        {
            get => _customerTaxNumber;
            set
            {
                _customerTaxNumber = value;
                RaisePropertyChanged(() => CustomerTaxNumber);
            }
        }

        public string CustomerDescriptions
        {
            get => _customerDescriptions;
            set
            {
                _customerDescriptions = value;
                RaisePropertyChanged(() => CustomerDescriptions);
            }
        }

        public string CustomerCode
        {
            get { return _customerCode; }
            set
            {
                _customerCode = value;
                RaisePropertyChanged(() => CustomerCode);
            }
        }

        public DateTime BirthDate
        {
            get { return _birthDate; }
            set
            {
                _birthDate = value;
                RaisePropertyChanged(() => BirthDate);
            }
        }

        public bool IsCustomerNameInValid
        {
            get { return _isCustomerNameInValid; }
            set { _isCustomerNameInValid = value; RaisePropertyChanged(() => IsCustomerNameInValid); }
        }
        public bool IsCustomerCodeInValid
        {
            get { return _isCustomerCodeInValid; }
            set { _isCustomerCodeInValid = value; RaisePropertyChanged(() => IsCustomerCodeInValid); }
        }

        public bool IsMobileInValid
        {
            get { return _isMobileInValid; }
            set { _isMobileInValid = value; RaisePropertyChanged(() => IsMobileInValid); }
        }
        public bool IsEmailInValid
        {
            get { return _isEmailInValid; }
            set { _isEmailInValid = value; RaisePropertyChanged(() => IsEmailInValid); }
        }

        public bool IsBirthDateInValid
        {
            get { return _isBirthDateInValid; }
            set { _isBirthDateInValid = value; RaisePropertyChanged(() => IsBirthDateInValid); }
        }

        /// <summary>
        /// The getter builds a new Command on each read, which then calls the discard method.
        /// </summary>
        public ICommand AddCustomer_DiscardCommand => new Command(async () => await AddCustomer_DiscardAsync());


        /// <summary>
        /// Pops the current page off the back stack without saving or validating anything.
        /// </summary>
        public async Task AddCustomer_DiscardAsync()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        /// <summary>
        /// Clears the text fields and the organization unit and discount rate selections after an
        /// insert; customer type, town, IsDefault and birth date keep their values.
        /// </summary>
        private void ResetForm()
        {
            CustomerName = string.Empty;
            CustomerCode = string.Empty;
            SelectedOrganizationUnit = null;
            CustomerPhoneNumber = string.Empty;
            CustomerTaxNumber = string.Empty;
            CustomerEmail = string.Empty;
            CustomerAddress = string.Empty;
            SelectedDiscountRate = null;
            CustomerDescriptions = string.Empty;
        }

        public ICommand AddCustomer_SaveCommand => new Command(async () => await AddCustomer_SaveAsync());


        /// <summary>
        /// IsBusy is set before validation because Validate awaits a database lookup, and it is
        /// cleared on both the failed-validation and the success paths.
        /// </summary>
        public async Task AddCustomer_SaveAsync()
        {
            IsBusy = true;

            if (!await Validate())
            {
                IsBusy = false;
                return;
            }

            string message = "";
            // Edit mode leaves the page after updating, while insert mode stays and resets so
            // another customer can be entered; both end with a toast shown for 3000 ms.
            if (_isEditMode)
            {
                // Must come before UpdateCustomerAsync, since the update sends the _customer
                // instance that this call fills.
                ConvertBackModelToEntity();
                await _customerService.UpdateCustomerAsync(_customer);
                await NavigationService.RemoveLastFromBackStackAsync();
                message = AppResources.UpdateSuccess;

            }
            else
            {
                // The key comes from Generator.GenerateKey rather than the service, and IsDefault
                // is stored as 1 or 0; a null type or discount selection leaves those fields null.
                Customer customer = new Customer()
                {
                    Id = Generator.GenerateKey(),
                    Name = CustomerName,
                    Code = CustomerCode,
                    PhoneNumber = CustomerPhoneNumber,
                    TaxNumber = CustomerTaxNumber,
                    CustomerTypeId = SelectedCustomerType?.Id,
                    DiscountRate = SelectedDiscountRate?.DiscountRate,
                    Email = CustomerEmail,
                    Address = CustomerAddress,
                    Town = CustomerTown,
                    Descriptions = CustomerDescriptions,
                    IsDefault = IsDefault ? 1 : 0,
                };

                await _customerService.InsertCustomerAsync(customer);
                ResetForm();
                message = AppResources.CustomerSaved;

            }
            IsBusy = false;
            DialogService.ShowToast(message, 3000);
        }

        /// <summary>
        /// Copies the form onto _customer and stamps UpdatedBy and UpdatedDate; it needs _customer
        /// to be set, which happens only in edit mode. With no logged-in user, UpdatedBy becomes
        /// null.
        /// </summary>
        private void ConvertBackModelToEntity()
        {
            _customer.Name = CustomerName;
            _customer.Code = CustomerCode;
            _customer.PhoneNumber = CustomerPhoneNumber;
            _customer.TaxNumber = CustomerTaxNumber;
            _customer.CustomerTypeId = SelectedCustomerType?.Id;
            _customer.DiscountRate = SelectedDiscountRate?.DiscountRate;
            _customer.Email = CustomerEmail;
            _customer.Address = CustomerAddress;
            _customer.Town = CustomerTown;
            _customer.Descriptions = CustomerDescriptions;
            _customer.IsDefault = IsDefault ? 1 : 0;

            _customer.UpdatedBy = MiniPOS.GlobalSettings.User?.Id;
            _customer.UpdatedDate = DateTimeHelpers.GetDate();
        }

        /// <summary>
        /// Returns false as soon as a check fails, after setting the matching InValid flag for the
        /// view. Code and name are required, the email is matched against Settings.EmailRegex only
        /// when it is not empty, and the mobile flag is always cleared.
        /// </summary>
        private async Task<bool> Validate()
        {
            IsCustomerCodeInValid = string.IsNullOrEmpty(CustomerCode);
            IsCustomerNameInValid = string.IsNullOrEmpty(CustomerName);
            IsMobileInValid = false;

            if (string.IsNullOrEmpty(CustomerEmail))
            {
                IsEmailInValid = false;
            }
            else
            {

                IsEmailInValid = !string.IsNullOrEmpty(CustomerEmail) && !Settings.EmailRegex.IsMatch(CustomerEmail);
            }

            // The duplicate-code query runs only when all the local checks pass, so a blank code
            // never reaches the service.
            if (IsCustomerCodeInValid || IsCustomerNameInValid || IsMobileInValid || IsEmailInValid)
            {
                return false;
            }
            // The starting predicate is always replaced in one of the two branches below.
            System.Linq.Expressions.Expression<Func<Customer, bool>> predicate = x => true;
            if (_isEditMode)
            {
                // Leaves out the customer being edited, so keeping its own code passes. For
                // example, saving customer C001 unchanged finds no other match and validates, but
                // changing it to a code that another row already holds returns that row and fails.
                predicate = x => (x.Code == CustomerCode) && x.Id != _customer.Id;
            }
            else
            {
                predicate = x => (x.Code == CustomerCode);
            }
            var existingItem = await _customerService.GetCustomerAsync(predicate);
            // Reuses the code flag, so a duplicate shows up on the same field as an empty code.
            IsCustomerCodeInValid = existingItem != null;
            if (IsCustomerCodeInValid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The title is set to the add title first and then switched to the edit title inside the
        /// worker task when editing. IsBusy covers the awaited work, including the call that
        /// fetches the next customer code.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            PageTitle = AppResources.AddCustomerTitle;
            await Task.Run(async () =>
            {
                // Only a Customer instance selects edit mode; null or any other type opens an
                // empty add form.
                if (navigationData is Customer customer)
                {
                    _isEditMode = true;
                    // Edit mode turns AllowEdit off before the fields are bound.
                    AllowEdit = false;
                    _customer = customer;
                    BindExistingData(customer);
                    PageTitle = AppResources.EditCustomerTitle;
                }
                else
                {
                    // A new customer starts with the code the service proposes and a fixed default
                    // name, and both still pass through Validate on save.
                    CustomerCode = await _customerService.GetNextCustomerCodeAsync();
                    CustomerName = "Kupac";

                    // FirstOrDefault gives null when the list cached in Settings is empty, which
                    // the save path turns into a null CustomerTypeId.
                    SelectedCustomerType = CustomerTypes.FirstOrDefault();

                    SelectedOrganizationUnit = OrganizationUnits.FirstOrDefault();
                }


            });
            IsBusy = false;
        }

        /// <summary>
        /// Fills the bindable properties from the stored entity; the organization unit and birth
        /// date are not read from it.
        /// </summary>
        private void BindExistingData(Customer customer)
        {
            CustomerName = customer.Name;
            CustomerCode = customer.Code;
            CustomerEmail = customer.Email;
            CustomerPhoneNumber = customer.PhoneNumber;
            CustomerTaxNumber = customer.TaxNumber;
            CustomerAddress = customer.Address;
            CustomerTown = customer.Town;
            // The stored int becomes true only when it equals CustomerIsDefaultType.DefaultValue;
            // any other number reads as false.
            IsDefault = customer.IsDefault == (int)CustomerIsDefaultType.DefaultValue;
            CustomerDescriptions = customer.Descriptions;
            // The type is matched by Id and the discount by its rate value; a stored value with no
            // match in the cached lists gives a null selection, and saving then writes null back.
            SelectedCustomerType = customer.CustomerTypeId != null ? CustomerTypes.FirstOrDefault(x => x.Id == customer.CustomerTypeId) : null;
            SelectedDiscountRate = customer.DiscountRate != null ? DiscountRates.FirstOrDefault(x => x.DiscountRate == customer.DiscountRate) : null;
        }

    }
}
