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
    /// Unit list; opened as a picker it starts on the caller's unit, and the view sends the
    /// picked one back when it closes.
    /// </summary>
    public class UnitViewModel : ViewModelBase
    {
        private readonly IUnitService _unitService;
        private ObservableCollection<Unit> _units = new ObservableCollection<Unit>();
        private Unit _selectedUnit;
        private string _scannedText;
        private string _nameSortValue = "-1";
        private string _preselectedId;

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

        public string NameSortValue
        {
            get { return _nameSortValue; }
            set { _nameSortValue = value; RaisePropertyChanged(() => NameSortValue); }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            _preselectedId = (navigationData as Unit)?.Id;
            if (!Units.Any())
                await LoadUnits();
        }

        public async Task LoadUnits()
        {
            IsBusy = true;
            var items = await _unitService.GetAllUnitAsync(x => x.Deleted == 0) ?? new ObservableCollection<Unit>();
            Device.BeginInvokeOnMainThread(() =>
            {
                Units = Sort(items);
                if (_preselectedId != null)
                    SelectedUnit = Units.FirstOrDefault(x => x.Id == _preselectedId);
                IsBusy = false;
            });
        }

        /// <summary>
        /// Lists the units whose name holds the text; an empty text lists them all.
        /// </summary>
        public async Task SearchUnit(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                Units = Sort(await _unitService.GetAllUnitAsync(x => x.Deleted == 0));
            else
                Units = Sort(await _unitService.GetAllUnitAsync(x => x.Deleted == 0 && x.Name.Contains(text)));
        }

        /// <summary>
        /// "-1" keeps the stored order; each tap then toggles between "0" (A to Z) and "1" (Z to A).
        /// </summary>
        public ICommand NameSortingCommand => new Command(() =>
        {
            NameSortValue = NameSortValue == "0" ? "1" : "0";
            Units = Sort(Units);
        });

        ObservableCollection<Unit> Sort(ObservableCollection<Unit> items)
        {
            if (NameSortValue == "0")
                return new ObservableCollection<Unit>(items.OrderBy(x => x.Name));
            if (NameSortValue == "1")
                return new ObservableCollection<Unit>(items.OrderByDescending(x => x.Name));
            return items;
        }

        public async Task GoBack()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
