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
    /// The suppliers, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current supplier, which is shown selected.
    /// </summary>
    public class SuppliersViewModel : ViewModelBase
    {
        private readonly ISupplierService _supplierService;
        private ObservableCollection<Supplier> _suppliers = new ObservableCollection<Supplier>();
        private Supplier _selectedSupplier;
        private string _scannedText;
        private bool _sortDescending;

        public SuppliersViewModel(ISupplierService supplierService)
        {
            _supplierService = supplierService;
        }

        public SfListView ListView { get; set; }

        public ObservableCollection<Supplier> Suppliers
        {
            get { return _suppliers; }
            set { _suppliers = value; RaisePropertyChanged(() => Suppliers); }
        }

        public Supplier SelectedSupplier
        {
            get { return _selectedSupplier; }
            set { _selectedSupplier = value; RaisePropertyChanged(() => SelectedSupplier); }
        }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public string NameSortValue => _sortDescending ? "Z - A" : "A - Z";

        public override async Task InitializeAsync(object navigationData)
        {
            await SearchSupplier(ScannedText);
            if (navigationData is Supplier supplier)
            {
                SelectedSupplier = Suppliers.FirstOrDefault(x => x.Id == supplier.Id);
            }
        }

        public async Task SearchSupplier(string text)
        {
            IsBusy = true;
            var suppliers = await _supplierService.GetAllSupplierAsync(x => x.Deleted == 0);
            var found = (suppliers ?? new ObservableCollection<Supplier>()).Where(x => string.IsNullOrWhiteSpace(text) || (x.Name ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            Suppliers = new ObservableCollection<Supplier>(_sortDescending ? found.OrderByDescending(x => x.Name) : found.OrderBy(x => x.Name));
            IsBusy = false;
        }

        public Task LoadData()
        {
            return SearchSupplier(ScannedText);
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        public ICommand NameSortingCommand => new Command(async () =>
        {
            _sortDescending = !_sortDescending;
            RaisePropertyChanged(() => NameSortValue);
            await SearchSupplier(ScannedText);
        });

        public ICommand AddSupplierCommand => new Command(async () => await EditSupplierAsync(null));

        public ICommand UpdateSupplierCommand => new Command(async () => await EditSupplierAsync(SwipedSupplier));

        public ICommand DeleteSupplierCommand => new Command(async () => await DeleteSupplierAsync());

        private Supplier SwipedSupplier => ItemIndex >= 0 && ItemIndex < Suppliers.Count ? Suppliers[ItemIndex] : null;

        private async Task EditSupplierAsync(Supplier supplier)
        {
            ListView?.ResetSwipe();
            await NavigationService.NavigateToAsync<AddSupplierViewModel>(supplier);
        }

        private async Task DeleteSupplierAsync()
        {
            var supplier = SwipedSupplier;
            ListView?.ResetSwipe();
            if (supplier != null && await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, supplier.Name), AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                await _supplierService.DeleteSupplierAsync(supplier);
                Suppliers.Remove(supplier);
            }
        }
    }
}
