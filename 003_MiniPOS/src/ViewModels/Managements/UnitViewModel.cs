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
    /// The units, searched by name and sorted by name; a swiped row is edited or deleted.
    /// Opened with the current unit, which is shown selected.
    /// </summary>
    public class UnitViewModel : ViewModelBase
    {
        private readonly IUnitService _unitService;
        private ObservableCollection<Unit> _units = new ObservableCollection<Unit>();
        private Unit _selectedUnit;
        private string _scannedText;
        private bool _sortDescending;

        public UnitViewModel(IUnitService unitService)
        {
            _unitService = unitService;
        }

        public SfListView ListView { get; set; }

        public ObservableCollection<Unit> Units
        {
            get { return _units; }
            set { _units = value; RaisePropertyChanged(() => Units); }
        }

        public Unit SelectedUnit
        {
            get { return _selectedUnit; }
            set { _selectedUnit = value; RaisePropertyChanged(() => SelectedUnit); }
        }

        public string ScannedText
        {
            get { return _scannedText; }
            set { _scannedText = value; RaisePropertyChanged(() => ScannedText); }
        }

        public string NameSortValue => _sortDescending ? "Z - A" : "A - Z";

        public override async Task InitializeAsync(object navigationData)
        {
            await SearchUnit(ScannedText);
            if (navigationData is Unit unit)
            {
                SelectedUnit = Units.FirstOrDefault(x => x.Id == unit.Id);
            }
        }

        public async Task SearchUnit(string text)
        {
            IsBusy = true;
            var units = await _unitService.GetAllUnitAsync(x => x.Deleted == 0);
            var found = (units ?? new ObservableCollection<Unit>()).Where(x => string.IsNullOrWhiteSpace(text) || (x.Name ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            Units = new ObservableCollection<Unit>(_sortDescending ? found.OrderByDescending(x => x.Name) : found.OrderBy(x => x.Name));
            IsBusy = false;
        }

        public Task LoadUnits()
        {
            return SearchUnit(ScannedText);
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        public ICommand NameSortingCommand => new Command(async () =>
        {
            _sortDescending = !_sortDescending;
            RaisePropertyChanged(() => NameSortValue);
            await SearchUnit(ScannedText);
        });

        public ICommand AddUnitCommand => new Command(async () => await EditUnitAsync(null));

        public ICommand UpdateUnitCommand => new Command(async () => await EditUnitAsync(SwipedUnit));

        public ICommand DeleteUnitCommand => new Command(async () => await DeleteUnitAsync());

        private Unit SwipedUnit => ItemIndex >= 0 && ItemIndex < Units.Count ? Units[ItemIndex] : null;

        private async Task EditUnitAsync(Unit unit)
        {
            ListView?.ResetSwipe();
            var popup = await NavigationService.NavigateToPopupAsync<PopupAddUnitViewModel>(unit) as PopupAddUnitView;
            if (popup != null && await popup.PageClosedTask != null)
            {
                await SearchUnit(ScannedText);
            }
        }

        private async Task DeleteUnitAsync()
        {
            var unit = SwipedUnit;
            ListView?.ResetSwipe();
            if (unit != null && await DialogService.ShowConfirmedAsync(string.Format(AppResources.ConfirmRemoveItem, unit.Name), AppResources.Warning, AppResources.Yes, AppResources.No))
            {
                await _unitService.DeleteUnitAsync(unit);
                Units.Remove(unit);
            }
        }
    }
}
