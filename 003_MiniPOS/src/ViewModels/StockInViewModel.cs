/*
 * Drives a stock-in screen where products are looked up by name or scanned code, filtered by unit
 * and category, and gathered into a pending purchase list. Other screens send unit, category and
 * supplier choices back through MessagingCenter; unit and category choices also rerun the search.
 * The search, refresh, scan and sort paths all read the same SearchRequest, built from ScannedText
 * and the current selections. Items enter the pending list through an add-item popup or directly
 * when a scan matches one product, and each addition recomputes the footer summary of total
 * quantity and price. A cancel message, or one with a zero total, empties the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DataModel;
using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using MiniPOS.ViewModels.Managements;
using MiniPOS.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
	/// <summary>
	/// Holds the filter selections and the pending purchase lines; HasProductInPurchaseOrders and
	/// NoProductInPurchaseOrders are set as opposites at every update.
	/// </summary>
	public class StockInViewModel : ViewModelBase
	{
		private readonly IProductService _productService;
		private readonly ISupplierService _supplierService;
		private readonly ICategoryService _categoryService;
		private readonly IUnitService _unitService;

		private ObservableCollection<Product> _products;

		private Category _selectedCategory;
		private Unit _selectedUnit;
		private Supplier _selectedSupplier;

		private string _scannedText;

		private bool hasProductInPurchaseOrder;

		private string productInPurchaseOrderSummary;

		/// <summary>
		/// Starts true because the pending list starts empty.
		/// </summary>
		private bool noProductInPurchaseOrder = true;

		public bool _isCompleted;

		private bool _isRefreshing = false;

		private ObservableCollection<ProductInPurchaseOrder> _productsInPurchaseOrder = new ObservableCollection<ProductInPurchaseOrder>();

		/// <summary>
		/// "-1" means no name sort has been chosen yet; NameSortingCommandAsync moves it to "0" or
		/// "1".
		/// </summary>
		private string _nameSortValue = "-1";

		public StockInViewModel(IProductService productService,
			ISupplierService supplierService, IUnitService unitService,
			ICategoryService categoryService)
		{
			_productService = productService;
			_supplierService = supplierService;
			_categoryService = categoryService;
			_unitService = unitService;
			// Each subscription is removed for this instance before it is added, so each handler
			// is registered at most once per instance.
			MessagingCenter.Unsubscribe<Entity.Unit>(this, Settings.SelectedUnitStockInView);
			MessagingCenter.Subscribe<Entity.Unit>(this, Settings.SelectedUnitStockInView, (args) =>
			{
				// The handler sets bound properties and runs a search, so it is posted to the main
				// thread whatever thread the message was sent from.
				Device.BeginInvokeOnMainThread(async () =>
				{
					IsBusy = true;
					SelectedUnit = args;
					await SearchProduct();
					IsBusy = false;
				});
			});
			MessagingCenter.Unsubscribe<Entity.Category>(this, Settings.SelectedCategoryStockInView);
			MessagingCenter.Subscribe<Entity.Category>(this, Settings.SelectedCategoryStockInView, (args) =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					IsBusy = true;
					SelectedCategory = args;
					await SearchProduct();
					IsBusy = false;
				});
			});
			MessagingCenter.Unsubscribe<Entity.Supplier>(this, Settings.SelectedSupplierStockInView);
			MessagingCenter.Subscribe<Entity.Supplier>(this, Settings.SelectedSupplierStockInView, (args) =>
			{
				// No search follows here because SearchRequest carries no supplier.
				Device.BeginInvokeOnMainThread(() =>
				{
					IsBusy = true;
					SelectedSupplier = args;
					IsBusy = false;
				});
			});
			MessagingCenter.Unsubscribe<FooterSummary>(this, Settings.PurchaseOrderItemsChanged);
			MessagingCenter.Subscribe<FooterSummary>(this, Settings.PurchaseOrderItemsChanged, (args) =>
			{
				// A zero total or a cancel clears the list; otherwise only the flags and the
				// summary text change, and the listed items are left as they are.
				if (args.TotalQuantity == 0 || args.IsCancel)
				{
					ProductInPurchaseOrders.Clear();
					HasProductInPurchaseOrders = false;
					NoProductInPurchaseOrders = true;
				}
				else
				{
					HasProductInPurchaseOrders = true;
					NoProductInPurchaseOrders = false;
					// Uses the totals carried by the message rather than recounting the list
					// through FormatSummary.
					ProductInPurchaseOrderSummary = string.Format(AppResources.ItemAdded, args.TotalQuantity, args.TotalPrice.FormatPrice());
				}
			});
		}

		public async Task GotoPurchaseOrderAsync(PurchaseOrderInfo purchaseorderInfo)
		{
			await NavigationService.NavigateToAsync<PurchaseOrderViewModel>(purchaseorderInfo);
		}

		public ObservableCollection<Product> Products
		{
			get { return _products; }
			set
			{
				_products = value; RaisePropertyChanged(() => Products);
			}
		}

		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				_isRefreshing = value; RaisePropertyChanged(() => IsRefreshing);
			}
		}

		public ObservableCollection<ProductInPurchaseOrder> ProductInPurchaseOrders
		{
			get => _productsInPurchaseOrder;
			set
			{
				_productsInPurchaseOrder = value;
				RaisePropertyChanged(() => ProductInPurchaseOrders);
			}
		}
        
		public bool NoProductInPurchaseOrders
		{
			get => noProductInPurchaseOrder;
			set
			{
				noProductInPurchaseOrder = value;
				RaisePropertyChanged(() => NoProductInPurchaseOrders);
			}
		}

		public string ScannedText
		{
			get => _scannedText;
			set
			{
				_scannedText = value;
				RaisePropertyChanged(() => ScannedText);
			}
		}

		public bool HasProductInPurchaseOrders
		{
			get => hasProductInPurchaseOrder;
			set
			{
				hasProductInPurchaseOrder = value;
				RaisePropertyChanged(() => HasProductInPurchaseOrders);
			}
		}

		public string ProductInPurchaseOrderSummary
		{
			get => productInPurchaseOrderSummary;
			set
			{
				productInPurchaseOrderSummary = value;
				RaisePropertyChanged(() => ProductInPurchaseOrderSummary);
			}
		}

		public string NameSortValue
		{
			get => _nameSortValue;
			set
			{
				_nameSortValue = value;
				RaisePropertyChanged(() => NameSortValue);

			}
		}
		public Unit SelectedUnit
		{
			get => _selectedUnit;
			set
			{
				_selectedUnit = value;
				RaisePropertyChanged(() => SelectedUnit);
			}
		}
		public Category SelectedCategory
		{
			get => _selectedCategory;
			set
			{
				_selectedCategory = value;
				RaisePropertyChanged(() => SelectedCategory);
			}
		}
		public Supplier SelectedSupplier
		{
			get => _selectedSupplier;
			set
			{
				_selectedSupplier = value;
				RaisePropertyChanged(() => SelectedSupplier);
			}
		}

		public override async Task InitializeAsync(object navigationData)
		{
			IsBusy = true;

			// Defaults fill only selections that are still null, so choices made on an earlier
			// visit survive reinitialisation.
			if (SelectedUnit == null)
			{
				SelectedUnit = Settings.DefaultUnit;
			}
			if (SelectedCategory == null)
			{
				SelectedCategory = Settings.DefaultCategory;
			}
			if (SelectedSupplier == null)
			{
				// Only suppliers not marked deleted are considered: the one with IsDefault == 1
				// wins, else the first one, and if none exist the settings default is used.
				var suppliers = await _supplierService.GetAllSupplierAsync(x => x.Deleted == (int)Deleted.No);
				if (suppliers != null && suppliers.Any())
				{
					var defaultSupplier = suppliers.FirstOrDefault(x => x.IsDefault == 1);
					if (defaultSupplier != null)
					{
						// Only Name and Id are copied into a new Supplier object.
						SelectedSupplier = new Supplier { Name = defaultSupplier.Name, Id = defaultSupplier.Id };
					}
					else
					{
						SelectedSupplier = suppliers.FirstOrDefault();
					}
				}
				else
				{
					SelectedSupplier = Settings.DefaultSupplier;
				}
			}

			// Products load only on the first visit; later visits keep the list already shown.
			if (Products == null)
			{
				await SearchProduct();
			}

			// clear stockin after approved
			if (App.IsOrderCompleted)
			{
				// A new collection replaces the old one, so the property change notice tells the
				// view to rebind.
				ProductInPurchaseOrders = new ObservableCollection<ProductInPurchaseOrder>();
			}

			// Both flags come from the list as it stands after any clearing above.
			HasProductInPurchaseOrders = ProductInPurchaseOrders.Any();
			NoProductInPurchaseOrders = !ProductInPurchaseOrders.Any();
			IsBusy = false;
		}
        
		public async Task OpenItemAdjust(Product product)
		{
			// The popup opens pre-filled with a quantity of 1 and the product's purchase price.
			ProductInPurchaseOrder productInPurchaseOrder = new ProductInPurchaseOrder
			{
				Id = product.Id,
				Name = product.Name,
				PurchaseQuantity = 1,
				PurchasePrice = product.PurchasePrice,
				UnitId = product.UnitId
			};
			var popup = await NavigationService.NavigateToPopupAsync<PopupAddStockItemViewModel>(productInPurchaseOrder) as PopupAddStockItemView;
			// The popup result is appended as a new line, even when the same product is already in
			// the list.
			popup.CloseButtonEventHandler += (sender, obj) =>
			{
				if (!((PopupAddStockItemView)sender).IsCancel)
				{
					var itemInPurchaseOrder = ((PopupAddStockItemView)sender).PopupResult;
					if (itemInPurchaseOrder != null)
					{
						// add purchase
						ProductInPurchaseOrders.Add(itemInPurchaseOrder);
						HasProductInPurchaseOrders = ProductInPurchaseOrders.Any();
						NoProductInPurchaseOrders = !HasProductInPurchaseOrders;
						FormatSummary();
					}
				}
				// The popup is closed whether or not it was cancelled.
				PopupNavigation.Instance.PopAsync(true);
			};
			// OpenItemAdjust finishes only once the popup page has closed.
			await popup.PageClosedTask;
		}
		public async Task SearchProduct()
		{
			IsBusy = true;
			Products = await _productService.SearchProductAsync(SearchRequest);
			IsBusy = false;
		}

		public SearchProductInput SearchRequest
		{
			get
			{
				// Built anew on each read, so it always reflects the current text and selections;
				// with no text and no category, for example, it asks for ProductName "" and
				// CategoryId null.
				return new SearchProductInput
				{
					ProductName = ScannedText ?? "",
					CategoryId = SelectedCategory != null && SelectedCategory.Id != null ? SelectedCategory.Id : null,
					UnitId = SelectedUnit != null && SelectedUnit.Id != null ? SelectedUnit.Id : null
				};
			}
		}
		public async Task SearchProductWhenScan()
		{
			IsBusy = true;
			Products = await _productService.SearchProductAsync(SearchRequest);
			// Auto-adds only when exactly one product matches; with zero or several matches the
			// text stays and the results are just shown.
			if (Products.Any() && Products.Count == 1)
			{
				AddProductToPurchaseOrders(Products.FirstOrDefault());
				// Clearing the text lets the next scan start from an empty query.
				ScannedText = string.Empty;
			}

			IsBusy = false;
		}
		public void AddProductToPurchaseOrders(Product product)
		{
			// Lines are matched on Code and UnitId, so scanning the same code twice gives one line
			// with quantity 2, while the same code in another unit makes a second line.
			var productExistInPurchaseOrder = ProductInPurchaseOrders.FirstOrDefault(x => x.Code == product.Code && x.UnitId == product.UnitId);
			if (productExistInPurchaseOrder != null)
			{
				productExistInPurchaseOrder.PurchaseQuantity += 1;
			}
			else
			{
				ProductInPurchaseOrders.Add(
					new ProductInPurchaseOrder
					{
						Id = product.Id,
						Code = product.Code,
						Name = product.Name,
						UnitId = product.UnitId,
						UnitName = product.Unit.Name,
						PurchasePrice = product.PurchasePrice,
						PurchaseQuantity = 1
					});
			}
			HasProductInPurchaseOrders = ProductInPurchaseOrders.Any();
			NoProductInPurchaseOrders = !HasProductInPurchaseOrders;
			FormatSummary();
		}
		private void FormatSummary()
		{
			// For lines of 2 at 1.5 and 1 at 3.0 this gives quantity 3 and total price 6.0.
			int quantity = ProductInPurchaseOrders.Sum(x => x.PurchaseQuantity);
			float totalPrice = ProductInPurchaseOrders.Sum(x => x.PurchaseQuantity * x.PurchasePrice);
			ProductInPurchaseOrderSummary = string.Format(AppResources.ItemAdded, quantity, totalPrice.FormatPrice());
		}
		public async Task LoadProducts()
		{
			// Loads every product with a predicate that always passes, ignoring the current text
			// and selections.
			Products = await _productService.GetAllProductAsync(x => true);
		}
		public ICommand RefreshCommand
		{
			get
			{
				// Each read of the property returns a new Command wrapping the same method.
				return new Command(async () =>
				{
					await RefreshDataAsync();
				});
			}
		}

		private async Task RefreshDataAsync()
		{
			IsBusy = true;
			Products = await _productService.SearchProductAsync(SearchRequest);
			// Resetting IsRefreshing ends the pull-to-refresh state once the results are in.
			IsRefreshing = false;
			IsBusy = false;
		}

		public ICommand NameSortingCommand
		{
			get
			{
				return new Command(async () =>
				{
					await NameSortingCommandAsync();
				});
			}
		}
		private async Task NameSortingCommandAsync()
		{
			// The first press gives "0"; later presses alternate, so "0" becomes "1" and "1"
			// becomes "0".
			if (NameSortValue == "-1")
			{
				NameSortValue = "0";
			}
			else
			{
				NameSortValue = NameSortValue == "0" ? "1" : "0";
			}

			IsBusy = true;
			// The search request carries no sort, so the found products are sorted by name here:
			// "0" ascending, "1" descending.
			var products = await _productService.SearchProductAsync(SearchRequest);
			Products = new ObservableCollection<Product>(NameSortValue == "0" ? products.OrderBy(x => x.Name) : products.OrderByDescending(x => x.Name));
			IsBusy = false;
		}

		public ICommand OpenUnitCommand
		{
			get
			{
				return new Command(async () =>
				{
					await OpenUnitCommandAsync();
				});
			}
		}

		private async Task OpenUnitCommandAsync()
		{
			// Passes the selection only when it has an Id; otherwise the unit screen gets null.
			await NavigationService.NavigateToAsync<UnitViewModel>(SelectedUnit.Id != null ? SelectedUnit : null);
		}

		public ICommand OpenSupplierCommand
		{
			get
			{
				return new Command(async () =>
				{
					await OpenSupplierCommandAsync();
				});
			}
		}

		private async Task OpenSupplierCommandAsync()
		{
			// Passes the selection only when it has an Id; otherwise the supplier screen gets
			// null.
			await NavigationService.NavigateToAsync<SuppliersViewModel>(SelectedSupplier.Id != null ? SelectedSupplier : null);
		}

		public ICommand OpenCategoryCommand
		{
			get
			{
				return new Command(async () =>
				{
					await OpenCategoryCommandAsync();
				});
			}
		}

		private async Task OpenCategoryCommandAsync()
		{
			// Passes the selection only when it has an Id; otherwise the category screen gets
			// null.
			await NavigationService.NavigateToAsync<CategoryViewModel>(SelectedCategory.Id != null ? SelectedCategory : null);
		}


		public ICommand CancelPurchaseOrderCommand
		{
			get
			{
				return new Command(async () =>
				{
					await CancelPurchaseOrderAsync();
				});
			}
		}
		private async Task CancelPurchaseOrderAsync()
		{
			// Nothing happens unless the user confirms the discard dialog.
			if (await DialogService.ShowConfirmedAsync(AppResources.ConfirmDiscardPurchase, AppResources.LegalInfo, "OK", "Cancel"))
			{
				// The cancel message reaches this instance's own subscription, which clears the
				// pending list before the page is taken off the back stack.
				MessagingCenter.Send(new FooterSummary { IsCancel = true }, Settings.PurchaseOrderItemsChanged);
				await NavigationService.RemoveLastFromBackStackAsync();
			}
		}
	}
}
