/*
 * Backs the popup that adds a unit or edits the unit it is opened with. The name and description
 * are copied into bound fields. OK writes them back onto the same Unit, or onto a new one with a
 * generated key, and then inserts or updates it. CloseAsync then completes the
 * PageClosedTaskCompletionSource of the top PopupAddUnitView with the saved unit, or with null on
 * cancel. UnitViewModel awaits that result to decide whether to reload.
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
    /// Adds a unit, or edits the one it is opened with; the popup's PageClosedTask gives the
    /// saved unit, or null on cancel.
    /// </summary>
    public class PopupAddUnitViewModel : ViewModelBase
    {
        private readonly IUnitService _unitService;
        /// <summary>
        /// Null when adding, which makes Ok_Command insert rather than update.
        /// </summary>
        private Unit _unit;
        private string _unitName;
        private string _notes;

        public PopupAddUnitViewModel(IUnitService unitService)
        {
            _unitService = unitService;
            PageTitle = AppResources.UnitNameLabel;
        }

        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; RaisePropertyChanged(() => UnitName); }
        }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; RaisePropertyChanged(() => Notes); }
        }

        public override Task InitializeAsync(object navigationData)
        {
            _unit = navigationData as Unit;
            UnitName = _unit?.Name;
            Notes = _unit?.Description;
            return Task.CompletedTask;
        }

        public ICommand Ok_Command => new Command(async () =>
        {
            // Nothing is saved and the popup stays open while the name is blank.
            if (string.IsNullOrWhiteSpace(UnitName))
            {
                return;
            }
            // An edit changes the unit passed in, so its holder sees the new name without
            // reloading it.
            var unit = _unit ?? new Unit { Id = Generator.GenerateKey() };
            unit.UpdatedDate = DateTimeHelpers.GetDate();
            unit.Name = UnitName;
            unit.Description = Notes;
            if (_unit == null)
            {
                await _unitService.InsertUnitAsync(unit);
            }
            else
            {
                await _unitService.UpdateUnitAsync(unit);
            }
            await CloseAsync(unit);
        });

        public ICommand Cancel_Command => new Command(async () => await CloseAsync(null));

        private async Task CloseAsync(Unit result)
        {
            // Taken before PopAsync removes it from the popup stack.
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault() as PopupAddUnitView;
            await PopupNavigation.Instance.PopAsync();
            if (popup != null)
            {
                // A null result means cancel.
                popup.IsCancel = result == null;
                popup.PopupResult = result;
                // TrySetResult keeps a repeated close from throwing.
                popup.PageClosedTaskCompletionSource.TrySetResult(result);
            }
        }
    }
}
