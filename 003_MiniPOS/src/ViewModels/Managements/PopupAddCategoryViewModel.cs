/*
 * Backs the popup that adds a category or edits the category passed as navigation data.
 * InitializeAsync copies its name and description into the editable fields. OK writes them back,
 * either onto that same object or onto a new one with a generated key, then inserts or updates it
 * and closes. CloseAsync finds the popup on top of the stack and completes its
 * PageClosedTaskCompletionSource, so a caller awaiting it knows whether to reload.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Resources.Texts;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using MiniPOS.Views.Managements;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// Adds a category, or edits the one it is opened with; the popup's PageClosedTask gives the
    /// saved category, or null on cancel.
    /// </summary>
    public class PopupAddCategoryViewModel : ViewModelBase
    {
        private readonly ICategoryService _categoryService;
        /// <summary>
        /// Null when adding. Ok_Command also uses it to choose between insert and update.
        /// </summary>
        private Category _category;
        private string _categoryName;
        private string _notes;

        public PopupAddCategoryViewModel(ICategoryService categoryService)
        {
            _categoryService = categoryService;
            PageTitle = AppResources.CategoryNameLabel;
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; RaisePropertyChanged(() => CategoryName); }
        }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; RaisePropertyChanged(() => Notes); }
        }

        public override Task InitializeAsync(object navigationData)
        {
            _category = navigationData as Category;
            CategoryName = _category?.Name;
            Notes = _category?.Description;
            return Task.CompletedTask;
        }

        public ICommand Ok_Command => new Command(async () =>
        {
            // A blank name leaves the popup open and saves nothing.
            if (string.IsNullOrWhiteSpace(CategoryName))
            {
                return;
            }
            // When editing, the category passed in is changed in place, so the caller's object
            // holds the new values after the save.
            var category = _category ?? new Category { Id = Generator.GenerateKey() };
            category.UpdatedDate = DateTimeHelpers.GetDate();
            category.Name = CategoryName;
            category.Description = Notes;
            if (_category == null)
            {
                await _categoryService.InsertCategoryAsync(category);
            }
            else
            {
                await _categoryService.UpdateCategoryAsync(category);
            }
            await CloseAsync(category);
        });

        public ICommand Cancel_Command => new Command(async () => await CloseAsync(null));

        private async Task CloseAsync(Category result)
        {
            // Read before PopAsync, because the popup leaves the stack once it is popped.
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault() as PopupAddCategoryView;
            await PopupNavigation.Instance.PopAsync();
            if (popup != null)
            {
                // Cancel passes null, so a null result marks the close as cancelled.
                popup.IsCancel = result == null;
                popup.PopupResult = result;
                // TrySetResult does nothing on a second completion instead of throwing.
                popup.PageClosedTaskCompletionSource.TrySetResult(result);
            }
        }
    }
}
