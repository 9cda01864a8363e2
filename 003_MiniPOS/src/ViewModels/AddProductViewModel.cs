/*
 * Drives the product form in both add and edit mode. InitializeAsync loads the non-deleted taxes
 * and, when given a list item, reloads that product with its children and fills the fields. The
 * category, unit and supplier pickers open list pages, whose choice comes back through
 * MessagingCenter subscriptions set up in the constructor. AddProduct_SaveAsync validates the
 * input, writes the fields onto a new or the loaded Product, saves it through the product service
 * and broadcasts it with SavedProductMainView.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using MiniPOS.ViewModels.Managements;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// View model for the add/edit product page. It switches to edit mode when a
    /// ProductItemViewModel is passed as navigation data; category, unit and supplier are picked
    /// on their list pages, which send the choice back, and the VAT rate from the synced taxes.
    /// </summary>
    public class AddProductViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private readonly ITaxService _taxService;

        /// <summary>
        /// Null means add mode; InitializeAsync sets it only when the edited product is found.
        /// </summary>
        private Product _product;
        private string _productName;
        private string _productCode;
        private float _price;
        private float _purchasePrice;
        private string _description;
        private Category _selectedCategory;
        private Unit _selectedUnit;
        private Supplier _selectedSupplier;
        private ObservableCollection<Tax> _taxes = new ObservableCollection<Tax>();
        private Tax _selectedTax;
        /// <summary>
        /// Bound by the view to show the name error; only the save sets it.
        /// </summary>
        private bool _isProductNameInValid;

        public AddProductViewModel(IProductService productService, ITaxService taxService)
        {
            _productService = productService;
            _taxService = taxService;
            // Each message from a list page replaces the matching selection directly, and
            // unsubscribing first keeps one handler per message for this instance.
            MessagingCenter.Unsubscribe<Category>(this, Settings.SelectedCategoryAddProductView);
            MessagingCenter.Subscribe<Category>(this, Settings.SelectedCategoryAddProductView, args => SelectedCategory = args);
            MessagingCenter.Unsubscribe<Unit>(this, Settings.SelectedUnitAddProductView);
            MessagingCenter.Subscribe<Unit>(this, Settings.SelectedUnitAddProductView, args => SelectedUnit = args);
            MessagingCenter.Unsubscribe<Supplier>(this, Settings.SelectedSupplierAddProductView);
            MessagingCenter.Subscribe<Supplier>(this, Settings.SelectedSupplierAddProductView, args => SelectedSupplier = args);
        }

        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; RaisePropertyChanged(() => ProductName); }
        }

        public string ProductCode
        {
            get { return _productCode; }
            set { _productCode = value; RaisePropertyChanged(() => ProductCode); }
        }

        public float Price
        {
            get { return _price; }
            set { _price = value; RaisePropertyChanged(() => Price); }
        }

        public float PurchasePrice
        {
            get { return _purchasePrice; }
            set { _purchasePrice = value; RaisePropertyChanged(() => PurchasePrice); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; RaisePropertyChanged(() => Description); }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; RaisePropertyChanged(() => SelectedCategory); }
        }

        public Unit SelectedUnit
        {
            get { return _selectedUnit; }
            set { _selectedUnit = value; RaisePropertyChanged(() => SelectedUnit); }
        }

        public Supplier SelectedSupplier
        {
            get { return _selectedSupplier; }
            set { _selectedSupplier = value; RaisePropertyChanged(() => SelectedSupplier); }
        }

        public ObservableCollection<Tax> Taxes
        {
            get { return _taxes; }
            set { _taxes = value; RaisePropertyChanged(() => Taxes); }
        }

        public Tax SelectedTax
        {
            get { return _selectedTax; }
            set { _selectedTax = value; RaisePropertyChanged(() => SelectedTax); }
        }

        public bool IsProductNameInValid
        {
            get { return _isProductNameInValid; }
            set { _isProductNameInValid = value; RaisePropertyChanged(() => IsProductNameInValid); }
        }

        /// <summary>
        /// The current choice travels as navigation data to the list page, and each read of these
        /// properties builds a new Command.
        /// </summary>
        public ICommand OpenCategoryCommand => new Command(async () => await NavigationService.NavigateToAsync<CategoryViewModel>(SelectedCategory));

        public ICommand OpenUnitCommand => new Command(async () => await NavigationService.NavigateToAsync<UnitViewModel>(SelectedUnit));

        public ICommand OpenSupplierCommand => new Command(async () => await NavigationService.NavigateToAsync<SuppliersViewModel>(SelectedSupplier));

        /// <summary>
        /// Leaves the page without saving anything.
        /// </summary>
        public ICommand AddProduct_DiscardCommand => new Command(async () => await NavigationService.RemoveLastFromBackStackAsync());

        public ICommand AddProduct_SaveCommand => new Command(async () => await AddProduct_SaveAsync());

        public async Task AddProduct_SaveAsync()
        {
            // A null or empty name stops the save with only the flag set, while a name made of
            // spaces passes here.
            IsProductNameInValid = string.IsNullOrEmpty(ProductName);
            if (IsProductNameInValid)
            {
                return;
            }
            // The sale finds a product by its code and shows it by category and unit, and the bill
            // takes its VAT rate, so none of them may be missing.
            if (string.IsNullOrWhiteSpace(ProductCode) || SelectedCategory?.Id == null || SelectedUnit?.Id == null || SelectedTax == null)
            {
                // One alert covers all required fields. The supplier is optional, and a category
                // or unit with a null Id counts as missing.
                await DialogService.ShowAlertAsync("Unesite šifru, kategoriju, jedinicu mjere i PDV", AppResources.Warning, AppResources.DialogOk);
                return;
            }
            IsBusy = true;
            bool isEditMode = _product != null;
            // A new product gets a fresh key. In edit mode the loaded instance is reused, so every
            // field below overwrites it.
            var product = _product ?? new Product { Id = Generator.GenerateKey() };
            product.Name = ProductName;
            product.Code = ProductCode;
            product.Price = Price;
            product.PurchasePrice = PurchasePrice;
            product.Description = Description;
            product.CategoryId = SelectedCategory?.Id;
            product.UnitId = SelectedUnit?.Id;
            product.SupplierId = SelectedSupplier?.Id;
            product.TaxId = SelectedTax.Id;
            // The rate is copied onto the product along with the tax Id, so it is stored with the
            // product itself.
            product.TaxRate = SelectedTax.TaxRate;
            if (isEditMode)
            {
                // Only edits stamp who and when, and after the update the page closes.
                product.UpdatedBy = GlobalSettings.User?.Id;
                product.UpdatedDate = DateTimeHelpers.GetDate();
                await _productService.UpdateProductAsync(product);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            else
            {
                await _productService.InsertProductAsync(product);
                // In add mode the page stays open for the next product. Text and prices are
                // cleared, but category, unit, supplier and tax stay selected.
                ProductName = ProductCode = Description = string.Empty;
                Price = PurchasePrice = 0;
            }
            // Sent in both modes, with the saved product as the message.
            MessagingCenter.Send(product, Settings.SavedProductMainView);
            IsBusy = false;
            DialogService.ShowToast(AppResources.UpdateSuccess, 3000);
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // Taxes are loaded before the product so the tax lookup below can match. A product
            // whose tax is deleted comes back with no tax selected, and saving then asks for VAT.
            Taxes = await _taxService.GetAllTaxAsync(x => x.Deleted == (int)Deleted.No);
            if (navigationData is ProductItemViewModel item)
            {
                // The product is reloaded by Id with its children rather than taken from the list
                // item. If none matches, _product stays null and the page works in add mode.
                _product = (await _productService.GetProductWithChildrenAsync(x => x.Id == item.Id)).FirstOrDefault();
            }
            if (_product != null)
            {
                ProductName = _product.Name;
                ProductCode = _product.Code;
                Price = _product.Price;
                PurchasePrice = _product.PurchasePrice;
                Description = _product.Description;
                // Category, unit and supplier are the loaded related objects themselves.
                SelectedCategory = _product.Category;
                SelectedUnit = _product.Unit;
                SelectedSupplier = _product.Supplier;
                SelectedTax = Taxes.FirstOrDefault(x => x.Id == _product.TaxId);
            }
            // Add mode gets an empty title.
            PageTitle = _product?.Name ?? string.Empty;
            IsBusy = false;
        }
    }
}
