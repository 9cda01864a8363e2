using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using MiniPOS.Views.Managements;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// The categories, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current category, which is shown selected.
    /// </summary>
    public class CategoryViewModel : ViewModelBase
    {
        private readonly ICategoryService _categoryService;
        private ObservableCollection<Category> _categories = new ObservableCollection<Category>();
        private Category _selectedCategory;
        private string _scannedText;
        private bool _sortDescending;

        public CategoryViewModel(ICategoryService categoryService)
        {
            _categoryService = categoryService;
            _ = SearchCategory(ScannedText);
        }

        public SfListView ListView { get; set; }

        public ObservableCollection<Category> Categories
        {
            get { return _categories; }
            set { _categories = value; RaisePropertyChanged(() => Categories); }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; RaisePropertyChanged(() => SelectedCategory); }
        }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public string NameSortValue => _sortDescending ? "Z - A" : "A - Z";

        public override async Task InitializeAsync(object navigationData)
        {
            await SearchCategory(ScannedText);
            if (navigationData is Category category)
            {
                SelectedCategory = Categories.FirstOrDefault(x => x.Id == category.Id);
            }
        }

        public async Task SearchCategory(string text)
        {
            IsBusy = true;
            var categories = await _categoryService.GetAllCategoryAsync(x => x.Deleted == 0);
            var found = (categories ?? new ObservableCollection<Category>()).Where(x => string.IsNullOrWhiteSpace(text) || (x.Name ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            Categories = new ObservableCollection<Category>(_sortDescending ? found.OrderByDescending(x => x.Name) : found.OrderBy(x => x.Name));
            IsBusy = false;
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        public ICommand NameSortingCommand => new Command(async () =>
        {
            _sortDescending = !_sortDescending;
            RaisePropertyChanged(() => NameSortValue);
            await SearchCategory(ScannedText);
        });

        public ICommand AddCategoryCommand => new Command(async () => await EditCategoryAsync(null));

        public ICommand UpdateCategoryCommand => new Command(async () => await EditCategoryAsync(SwipedCategory));

        public ICommand DeleteCategoryCommand => new Command(async () => await DeleteCategoryAsync());

        private Category SwipedCategory => ItemIndex >= 0 && ItemIndex < Categories.Count ? Categories[ItemIndex] : null;

        private async Task EditCategoryAsync(Category category)
        {
            ListView?.ResetSwipe();
            var popup = await NavigationService.NavigateToPopupAsync<PopupAddCategoryViewModel>(category) as PopupAddCategoryView;
            if (popup != null && await popup.PageClosedTask != null)
            {
                await SearchCategory(ScannedText);
            }
        }

        private async Task DeleteCategoryAsync()
        {
            var category = SwipedCategory;
            ListView?.ResetSwipe();
            if (category != null && await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, category.Name), AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                await _categoryService.DeleteCategoryAsync(category);
                Categories.Remove(category);
            }
        }
    }
}
