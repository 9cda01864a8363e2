/*
 * Supplier list built on ListItemsViewModel. It passes Suppliers and SelectedSupplier as the names
 * to raise and Name as the key for searching and sorting. It then re-exposes the base's list,
 * selection and commands under supplier names. Records come from the supplier service limited to
 * those not marked deleted. Add or edit navigates to AddSupplierViewModel with the supplier, or
 * with null to add.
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
    /// The suppliers, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current supplier, which is shown selected.
    /// </summary>
    public class SuppliersViewModel : ListItemsViewModel<Supplier>
    {
        private readonly ISupplierService _supplierService;

        public SuppliersViewModel(ISupplierService supplierService)
            : base(nameof(Suppliers), nameof(SelectedSupplier), x => x.Name)
        {
            _supplierService = supplierService;
        }

        public ObservableCollection<Supplier> Suppliers
        {
            get { return Items; }
            set { Items = value; }
        }

        public Supplier SelectedSupplier
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public ICommand AddSupplierCommand => AddItemCommand;

        public ICommand UpdateSupplierCommand => UpdateItemCommand;

        public ICommand DeleteSupplierCommand => DeleteItemCommand;

        /// <summary>
        /// The given text filters the list but is not stored in ScannedText.
        /// </summary>
        public Task SearchSupplier(string text)
        {
            return SearchItemsAsync(text);
        }

        public Task LoadData()
        {
            // Reloads using the current search text.
            return SearchItemsAsync(ScannedText);
        }

        protected override Task<ObservableCollection<Supplier>> GetItemsAsync()
        {
            // The enum is cast because Deleted is compared as an int.
            return _supplierService.GetAllSupplierAsync(x => x.Deleted == (int)Deleted.No);
        }

        protected override Task DeleteAsync(Supplier supplier)
        {
            return _supplierService.DeleteSupplierAsync(supplier);
        }

        protected override Task OpenEditorAsync(Supplier supplier)
        {
            // A null supplier makes the editor page add a new one.
            return NavigationService.NavigateToAsync<AddSupplierViewModel>(supplier);
        }
    }
}
