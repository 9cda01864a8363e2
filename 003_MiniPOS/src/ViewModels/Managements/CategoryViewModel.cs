using MiniPOS.Entity;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Syncfusion.ListView.XForms;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// Category list; opened as a picker it starts on the caller's category, and the view sends the
    /// picked one back when it closes.
    /// </summary>
    public class CategoryViewModel : ViewModelBase
    {
        private readonly ICategoryService _categoryService;
        private ObservableCollection<Category> _categories = new ObservableCollection<Category>();
        private Category _selectedCategory;
        private string _scannedText;
        private string _nameSortValue = "-1";
        private string _preselectedId;

        public CategoryViewModel(ICategoryService categoryService)
        {
            _categoryService = categoryService;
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

        public string NameSortValue
        {
            get { return _nameSortValue; }
            set { _nameSortValue = value; RaisePropertyChanged(() => NameSortValue); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            _preselectedId = (navigationData as Category)?.Id;
            if (!Categories.Any())
                await LoadData();
        }

        public async Task LoadData()
        {
            IsBusy = true;
            var items = await _categoryService.GetAllCategoryAsync(x => x.Deleted == 0) ?? new ObservableCollection<Category>();
            Device.BeginInvokeOnMainThread(() =>
            {
                Categories = Sort(items);
                if (_preselectedId != null)
                    SelectedCategory = Categories.FirstOrDefault(x => x.Id == _preselectedId);
                IsBusy = false;
            });
        }

        /// <summary>
        /// Lists the categories whose name holds the text; an empty text lists them all.
        /// </summary>
        public async Task SearchCategory(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                Categories = Sort(await _categoryService.GetAllCategoryAsync(x => x.Deleted == 0));
            else
                Categories = Sort(await _categoryService.GetAllCategoryAsync(x => x.Deleted == 0 && x.Name.Contains(text)));
        }

        /// <summary>
        /// "-1" keeps the stored order; each tap then toggles between "0" (A to Z) and "1" (Z to A).
        /// </summary>
        public ICommand NameSortingCommand => new Command(() =>
        {
            NameSortValue = NameSortValue == "0" ? "1" : "0";
            Categories = Sort(Categories);
        });

        ObservableCollection<Category> Sort(ObservableCollection<Category> items)
        {
            if (NameSortValue == "0")
                return new ObservableCollection<Category>(items.OrderBy(x => x.Name));
            if (NameSortValue == "1")
                return new ObservableCollection<Category>(items.OrderByDescending(x => x.Name));
            return items;
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
