using MiniPOS.Entity;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Syncfusion.ListView.XForms;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// Customer list; opened as a picker it starts on the caller's customer, and the view sends
    /// the picked one back when it closes.
    /// </summary>
    public class CustomersViewModel : ViewModelBase
    {
        private readonly ICustomerService _customerService;
        private ObservableCollection<Customer> _customers = new ObservableCollection<Customer>();
        private Customer _selectedCustomer;
        private string _preselectedId;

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

        public override Task InitializeAsync(object navigationData)
        {
            _preselectedId = (navigationData as Customer)?.Id;
            return Task.FromResult(true);
        }

        public async Task LoadData()
        {
            IsBusy = true;
            var customers = await _customerService.GetAllCustomerAsync(x => x.Deleted == 0);
            Device.BeginInvokeOnMainThread(() =>
            {
                Customers = customers ?? new ObservableCollection<Customer>();
                if (_preselectedId != null)
                    SelectedCustomer = Customers.FirstOrDefault(x => x.Id == _preselectedId);
                IsBusy = false;
            });
        }

        /// <summary>
        /// Lists the customers whose name or code holds the text; an empty text lists them all.
        /// </summary>
        public async Task SearchCustomer(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                Customers = await _customerService.GetAllCustomerAsync(x => x.Deleted == 0);
            else
                Customers = await _customerService.GetAllCustomerAsync(x => x.Deleted == 0 && (x.Name.Contains(text) || x.Code.Contains(text)));
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
