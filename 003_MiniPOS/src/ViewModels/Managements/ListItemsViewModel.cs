/*
 * Base view model for a list of records that is searched by name, sorted by name, and whose swiped
 * row can be edited or deleted. SearchItemsAsync asks the subclass's GetItemsAsync for all
 * records. It keeps those whose name from the getName delegate contains the text, sorts them, and
 * replaces Items, which raises the subclass's own property name. InitializeAsync runs that search
 * first and then picks the selected record by Id from the new list. The swiped row is found
 * through the inherited ItemIndex.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Entity.Base;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Managements
{
    /// <summary>
    /// A list of records searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current record, which is shown selected. Subclasses show the list and the
    /// selection under their own property names, which are the names raised on a change.
    /// </summary>
    public abstract class ListItemsViewModel<T> : ViewModelBase where T : BaseModel
    {
        /// <summary>
        /// Raised when Items or SelectedItem change, so the subclass's public wrapper properties
        /// refresh their bindings.
        /// </summary>
        private readonly string _itemsPropertyName;
        private readonly string _selectedItemPropertyName;
        /// <summary>
        /// Gives the text used for searching, sorting and the delete confirmation. A null name is
        /// searched as an empty string.
        /// </summary>
        private readonly Func<T, string> _getName;
        private ObservableCollection<T> _items = new ObservableCollection<T>();
        private T _selectedItem;
        private string _scannedText;
        /// <summary>
        /// False sorts A to Z. NameSortingCommand flips it.
        /// </summary>
        private bool _sortDescending;

        protected ListItemsViewModel(string itemsPropertyName, string selectedItemPropertyName, Func<T, string> getName)
        {
            _itemsPropertyName = itemsPropertyName;
            _selectedItemPropertyName = selectedItemPropertyName;
            _getName = getName;
        }

        public SfListView ListView { get; set; }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public string NameSortValue => _sortDescending ? "Z - A" : "A - Z";

        /// <summary>
        /// Reloads with the current ScannedText so that the new order is applied to the filtered
        /// list.
        /// </summary>
        public ICommand NameSortingCommand => new Command(async () =>
        {
            _sortDescending = !_sortDescending;
            RaisePropertyChanged(() => NameSortValue);
            await SearchItemsAsync(ScannedText);
        });

        protected ObservableCollection<T> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(_itemsPropertyName); }
        }

        protected T SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged(_selectedItemPropertyName); }
        }

        /// <summary>
        /// Passing null tells OpenEditorAsync to add a new record rather than edit one.
        /// </summary>
        protected ICommand AddItemCommand => new Command(async () => await EditItemAsync(null));

        protected ICommand UpdateItemCommand => new Command(async () => await EditItemAsync(SwipedItem));

        protected ICommand DeleteItemCommand => new Command(async () => await DeleteItemAsync());

        /// <summary>
        /// Null when ItemIndex lies outside Items, for example -1, or an index past the end after
        /// rows were removed.
        /// </summary>
        private T SwipedItem => ItemIndex >= 0 && ItemIndex < Items.Count ? Items[ItemIndex] : null;

        public override async Task InitializeAsync(object navigationData)
        {
            // The list is loaded before selecting, because the selection is looked up by Id in the
            // new list. A record filtered out by ScannedText leaves SelectedItem null.
            await SearchItemsAsync(ScannedText);
            if (navigationData is T item)
            {
                SelectedItem = Items.FirstOrDefault(x => x.Id == item.Id);
            }
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        /// <summary>
        /// The records that are not deleted.
        /// </summary>
        protected abstract Task<ObservableCollection<T>> GetItemsAsync();

        protected abstract Task DeleteAsync(T item);

        /// <summary>
        /// Opens the page or popup that adds a record (null) or edits the given one.
        /// </summary>
        protected abstract Task OpenEditorAsync(T item);

        protected async Task SearchItemsAsync(string text)
        {
            IsBusy = true;
            var items = await GetItemsAsync();
            // A null result counts as empty, and blank text matches every record. For example,
            // text "ka" keeps "Kafa" and "KAKAO" but not "Mleko", because the match ignores case.
            var found = (items ?? new ObservableCollection<T>()).Where(x => string.IsNullOrWhiteSpace(text) || (_getName(x) ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            // The whole collection is replaced, so the items property name is raised once rather
            // than once per row.
            Items = new ObservableCollection<T>(_sortDescending ? found.OrderByDescending(_getName) : found.OrderBy(_getName));
            IsBusy = false;
        }

        private async Task EditItemAsync(T item)
        {
            // The swipe is closed before the editor opens. The swiped record was already read as
            // the argument.
            ListView?.ResetSwipe();
            await OpenEditorAsync(item);
        }

        private async Task DeleteItemAsync()
        {
            // Captured before ResetSwipe, so the record confirmed and deleted is the one that was
            // swiped.
            var item = SwipedItem;
            ListView?.ResetSwipe();
            if (item != null && await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, _getName(item)), AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                await DeleteAsync(item);
                // The record is removed from the shown list only after DeleteAsync returns, so no
                // reload is needed.
                Items.Remove(item);
            }
        }
    }
}
