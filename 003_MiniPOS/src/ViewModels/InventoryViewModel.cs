/*
 * Keeps the stock balance list in step with a search text and two optional filters. The category
 * and unit arrive through MessagingCenter and are stored in fields, and each message reruns
 * SearchStockBalance, which sends all three current values to IProductService and replaces
 * StockBalances with the result.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DataModel;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// The stock on hand, searched by product name and filtered by the category and unit that
    /// CategoryView and UnitView send back.
    /// </summary>
    public class InventoryViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private ObservableCollection<StockBalance> _stockBalances = new ObservableCollection<StockBalance>();
        private Category _selectedCategory;
        private Unit _selectedUnit;
        private string _scannedText;
        /// <summary>
        /// Only stored and notified here; SearchStockBalance sets IsBusy, not this flag.
        /// </summary>
        private bool _isRefreshing;

        public InventoryViewModel(IProductService productService)
        {
            _productService = productService;

            // Unsubscribing first keeps this instance to one handler per message key.
            MessagingCenter.Unsubscribe<Category>(this, Settings.SelectedCategoryInventoryView);
            MessagingCenter.Subscribe<Category>(this, Settings.SelectedCategoryInventoryView, async category =>
            {
                // The other filter keeps its last value; only the one carried by this message
                // changes.
                _selectedCategory = category;
                await SearchStockBalance();
            });
            MessagingCenter.Unsubscribe<Unit>(this, Settings.SelectedUnitInventoryView);
            MessagingCenter.Subscribe<Unit>(this, Settings.SelectedUnitInventoryView, async unit =>
            {
                _selectedUnit = unit;
                await SearchStockBalance();
            });
        }

        public ObservableCollection<StockBalance> StockBalances
        {
            get { return _stockBalances; }
            set { _stockBalances = value; RaisePropertyChanged(() => StockBalances); }
        }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; RaisePropertyChanged(() => IsRefreshing); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            await SearchStockBalance();
        }

        public async Task SearchStockBalance()
        {
            IsBusy = true;
            // A null search text is sent as an empty string, and a missing category or unit as a
            // null id. The list is replaced whole, so the setter raises one change for the view.
            StockBalances = await _productService.SearchStockBalanceAsync(new SearchProductInput
            {
                ProductName = ScannedText ?? "",
                CategoryId = _selectedCategory?.Id,
                UnitId = _selectedUnit?.Id
            });
            IsBusy = false;
        }
    }
}
