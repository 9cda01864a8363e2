using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// The customers, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current customer, which is shown selected.
    /// </summary>
    public class CustomersViewModel : ViewModelBase
    {
        private readonly ICustomerService _customerService;
        private ObservableCollection<Customer> _customers = new ObservableCollection<Customer>();
        private Customer _selectedCustomer;
        private string _scannedText;
        private bool _sortDescending;

        public CustomersViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
        }

        public SfListView ListView { get; set; }

        public ObservableCollection<Customer> Customers
        {
            get { return _customers; }
            set { _customers = value; RaisePropertyChanged(() => Customers); }
        }

        public Customer SelectedCustomer
        {
            get { return _selectedCustomer; }
            set { _selectedCustomer = value; RaisePropertyChanged(() => SelectedCustomer); }
        }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public string NameSortValue => _sortDescending ? "Z - A" : "A - Z";

        public override async Task InitializeAsync(object navigationData)
        {
            await SearchCustomer(ScannedText);
            if (navigationData is Customer customer)
            {
                SelectedCustomer = Customers.FirstOrDefault(x => x.Id == customer.Id);
            }
        }

        public async Task SearchCustomer(string text)
        {
            IsBusy = true;
            var customers = await _customerService.GetAllCustomerAsync(x => x.Deleted == 0);
            var found = (customers ?? new ObservableCollection<Customer>()).Where(x => string.IsNullOrWhiteSpace(text) || (x.Name ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            Customers = new ObservableCollection<Customer>(_sortDescending ? found.OrderByDescending(x => x.Name) : found.OrderBy(x => x.Name));
            IsBusy = false;
        }

        public Task LoadData()
        {
            return SearchCustomer(ScannedText);
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        public ICommand NameSortingCommand => new Command(async () =>
        {
            _sortDescending = !_sortDescending;
            RaisePropertyChanged(() => NameSortValue);
            await SearchCustomer(ScannedText);
        });

        public ICommand AddCustomerCommand => new Command(async () => await EditCustomerAsync(null));

        public ICommand UpdateCustomerCommand => new Command(async () => await EditCustomerAsync(SwipedCustomer));

        public ICommand DeleteCustomerCommand => new Command(async () => await DeleteCustomerAsync());

        private Customer SwipedCustomer => ItemIndex >= 0 && ItemIndex < Customers.Count ? Customers[ItemIndex] : null;

        private async Task EditCustomerAsync(Customer customer)
        {
            ListView?.ResetSwipe();
            await NavigationService.NavigateToAsync<AddCustomerViewModel>(customer);
        }

        private async Task DeleteCustomerAsync()
        {
            var customer = SwipedCustomer;
            ListView?.ResetSwipe();
            if (customer != null && await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, customer.Name), AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                await _customerService.DeleteCustomerAsync(customer);
                Customers.Remove(customer);
            }
        }
    }
}
