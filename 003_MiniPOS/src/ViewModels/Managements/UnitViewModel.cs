/*
 * Unit list built on ListItemsViewModel, with Units and SelectedUnit as the raised names and Name
 * as the key for searching and sorting. Units come from the unit service limited to those not
 * marked deleted. Unlike suppliers, add or edit opens the PopupAddUnitViewModel popup and waits
 * for it to close. The list reloads only when the popup returns a saved unit.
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
    /// The units, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current unit, which is shown selected.
    /// </summary>
    public class UnitViewModel : ListItemsViewModel<Unit>
    {
        private readonly IUnitService _unitService;

        public UnitViewModel(IUnitService unitService)
            : base(nameof(Units), nameof(SelectedUnit), x => x.Name)
        {
            _unitService = unitService;
        }

        public ObservableCollection<Unit> Units
        {
            get { return Items; }
            set { Items = value; }
        }

        public Unit SelectedUnit
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public ICommand AddUnitCommand => AddItemCommand;

        public ICommand UpdateUnitCommand => UpdateItemCommand;

        public ICommand DeleteUnitCommand => DeleteItemCommand;

        public Task SearchUnit(string text)
        {
            return SearchItemsAsync(text);
        }

        public Task LoadUnits()
        {
            return SearchItemsAsync(ScannedText);
        }

        protected override Task<ObservableCollection<Unit>> GetItemsAsync()
        {
            // The enum is cast because Deleted is compared as an int.
            return _unitService.GetAllUnitAsync(x => x.Deleted == (int)Deleted.No);
        }

        protected override Task DeleteAsync(Unit unit)
        {
            return _unitService.DeleteUnitAsync(unit);
        }

        protected override async Task OpenEditorAsync(Unit unit)
        {
            // A null unit makes the popup add a new unit.
            var popup = await NavigationService.NavigateToPopupAsync<PopupAddUnitViewModel>(unit) as PopupAddUnitView;
            // PageClosedTask gives the saved unit, or null on cancel. If the page is not a
            // PopupAddUnitView, nothing is awaited.
            if (popup != null && await popup.PageClosedTask != null)
            {
                // Reloads with the current search text so that a new or renamed unit appears in
                // sorted order.
                await SearchUnit(ScannedText);
            }
        }
    }
}
