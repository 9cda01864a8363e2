/*
 * Adapts ListItemsViewModel to customers in the same way as CategoryViewModel, with two
 * differences: nothing loads in the constructor, and the editor is a full AddCustomerViewModel
 * page instead of a popup.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Services;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// The customers, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current customer, which is shown selected.
    /// </summary>
    public class CustomersViewModel : ListItemsViewModel<Customer>
    {
        private readonly ICustomerService _customerService;

        /// <summary>
        /// The wrapper property names and Name as the key go to the base, as in CategoryViewModel.
        /// </summary>
        public CustomersViewModel(ICustomerService customerService)
            : base(nameof(Customers), nameof(SelectedCustomer), x => x.Name)
        {
            _customerService = customerService;
        }

        public ObservableCollection<Customer> Customers
        {
            get { return Items; }
            set { Items = value; }
        }

        public Customer SelectedCustomer
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public ICommand AddCustomerCommand => AddItemCommand;

        public ICommand UpdateCustomerCommand => UpdateItemCommand;

        public ICommand DeleteCustomerCommand => DeleteItemCommand;

        public Task SearchCustomer(string text)
        {
            return SearchItemsAsync(text);
        }

        /// <summary>
        /// Reruns the current search text; since nothing loads in the constructor and nothing here
        /// reloads after editing, the list stays empty or stale until this or SearchCustomer runs.
        /// </summary>
        public Task LoadData()
        {
            return SearchItemsAsync(ScannedText);
        }

        protected override Task<ObservableCollection<Customer>> GetItemsAsync()
        {
            // Soft-deleted customers are left out; only rows marked Deleted.No load.
            return _customerService.GetAllCustomerAsync(x => x.Deleted == (int)Deleted.No);
        }

        protected override Task DeleteAsync(Customer customer)
        {
            return _customerService.DeleteCustomerAsync(customer);
        }

        protected override Task OpenEditorAsync(Customer customer)
        {
            return NavigationService.NavigateToAsync<AddCustomerViewModel>(customer);
        }
    }
}
