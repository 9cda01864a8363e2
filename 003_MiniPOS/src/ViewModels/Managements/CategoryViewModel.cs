/*
 * Adapts the generic ListItemsViewModel to categories. It supplies the loader, the delete call and
 * the editor, and exposes the base list, selection and commands under category names. A search
 * starts as soon as the object is built, and the list reloads after the add or edit popup returns
 * a result.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Services;
using MiniPOS.Views.Managements;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// The categories, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current category, which is shown selected.
    /// </summary>
    public class CategoryViewModel : ListItemsViewModel<Category>
    {
        private readonly ICategoryService _categoryService;

        /// <summary>
        /// Passes the base the names of the two wrapper properties below and Name as the key.
        /// </summary>
        public CategoryViewModel(ICategoryService categoryService)
            : base(nameof(Categories), nameof(SelectedCategory), x => x.Name)
        {
            _categoryService = categoryService;
            // Fire-and-forget: the constructor does not wait for the first load to finish.
            _ = SearchCategory(ScannedText);
        }

        public ObservableCollection<Category> Categories
        {
            get { return Items; }
            set { Items = value; }
        }

        public Category SelectedCategory
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public ICommand AddCategoryCommand => AddItemCommand;

        public ICommand UpdateCategoryCommand => UpdateItemCommand;

        public ICommand DeleteCategoryCommand => DeleteItemCommand;

        public Task SearchCategory(string text)
        {
            return SearchItemsAsync(text);
        }

        protected override Task<ObservableCollection<Category>> GetItemsAsync()
        {
            // Only rows marked Deleted.No are loaded.
            return _categoryService.GetAllCategoryAsync(x => x.Deleted == (int)Deleted.No);
        }

        protected override Task DeleteAsync(Category category)
        {
            return _categoryService.DeleteCategoryAsync(category);
        }

        protected override async Task OpenEditorAsync(Category category)
        {
            var popup = await NavigationService.NavigateToPopupAsync<PopupAddCategoryViewModel>(category) as PopupAddCategoryView;
            // await binds before !=, so the list reloads only when the popup's closing task yields
            // a non-null result.
            if (popup != null && await popup.PageClosedTask != null)
            {
                await SearchCategory(ScannedText);
            }
        }
    }
}
