/*
 * Lists products, passing ScannedText to the product service as the name filter, and lets a swiped
 * row be edited or deleted. Unlike the generic list pages, filtering is done by the service. The
 * add and edit pages are reached by page navigation, and editing passes a ProductItemViewModel
 * that carries only the Id. Deleting asks for confirmation, calls the service, and removes the row
 * locally.
 */
using System.Collections.ObjectModel;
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
    /// The products, searched by name or scanned code; a swiped row is edited or deleted.
    /// </summary>
    public class ProductsViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private ObservableCollection<Product> _products = new ObservableCollection<Product>();
        private string _scannedText;

        public ProductsViewModel(IProductService productService)
        {
            _productService = productService;
        }

        public SfListView ListView { get; set; }

        public ObservableCollection<Product> Products
        {
            get { return _products; }
            set { _products = value; RaisePropertyChanged(() => Products); }
        }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public override Task InitializeAsync(object navigationData)
        {
            return SearchProduct();
        }

        /// <summary>
        /// Runs on open and whenever a search is requested. Blank ScannedText goes to the service
        /// unchanged.
        /// </summary>
        public async Task SearchProduct()
        {
            IsBusy = true;
            // Replacing the collection raises Products once for the whole new list.
            Products = await _productService.SearchProductAsync(new DataModel.SearchProductInput { ProductName = ScannedText });
            IsBusy = false;
        }

        /// <summary>
        /// Null when ItemIndex is outside Products, for example -1.
        /// </summary>
        private Product SwipedProduct => ItemIndex >= 0 && ItemIndex < Products.Count ? Products[ItemIndex] : null;

        public ICommand AddProductCommand => new Command(async () => await NavigationService.NavigateToAsync<AddProductViewModel>());

        public ICommand UpdateProductCommand => new Command(async () =>
        {
            // Captured before ResetSwipe, so the record edited is the one that was swiped.
            var product = SwipedProduct;
            ListView?.ResetSwipe();
            // When no row was swiped, the swipe is closed and nothing opens.
            if (product != null)
            {
                // Only the Id is passed to the edit page.
                await NavigationService.NavigateToAsync<AddProductViewModel>(new ProductItemViewModel { Id = product.Id });
            }
        });

        public ICommand DeleteProductCommand => new Command(async () =>
        {
            var product = SwipedProduct;
            ListView?.ResetSwipe();
            // The product name fills the confirmation text. Declining leaves the product
            // untouched.
            if (product != null && await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, product.Name), AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                // The product is deleted by Id in the service first and only then dropped from the
                // shown list, without a reload.
                await _productService.DeleteProductAsync(product.Id);
                Products.Remove(product);
            }
        });
    }
}
