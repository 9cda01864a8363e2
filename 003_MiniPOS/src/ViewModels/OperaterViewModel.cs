using DataModel;
using MiniPOS.Entity;
using MiniPOS.Extensions;
using MiniPOS.Helpers;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Sign-in screen: the operator is picked from a list or typed by code, then checked against
    /// the loaded operators before the selection is broadcast.
    /// </summary>
    public class OperaterViewModel : ViewModelBase
    {
        string _password;
        bool _demo;
        readonly IOperaterService _operaterService;
        string _code;
        Operater _selectedOperater;
        ObservableCollection<Operater> _operaters = new ObservableCollection<Operater>();

        public OperaterViewModel(IOperaterService operaterService)
        {
            _operaterService = operaterService;
        }

        public bool HasFocusOnCode { get; set; }

        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged(() => Code);
                // Typing a code selects the matching operator only while the code field has focus;
                // otherwise this setter is being driven by SelectedOperater and searching again
                // would loop.
                if (HasFocusOnCode)
                {
                    Trazi();
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        public ObservableCollection<Operater> Operaters
        {
            get => _operaters;
            set
            {
                _operaters = value;
                RaisePropertyChanged(() => Operaters);
            }
        }

        public Operater SelectedOperater
        {
            get { return _selectedOperater; }
            set
            {
                _selectedOperater = value;
                RaisePropertyChanged(() => SelectedOperater);
                // Without focus on the code field, choosing from the list copies the operator's
                // code into Code; a cleared selection clears it.
                if (!HasFocusOnCode)
                {
                    Code = _selectedOperater?.InternalCode;
                }
            }
        }

        public async Task LoadData()
        {
            // Deleted operators are never offered for sign-in.
            // A null result from the service is treated as an empty list.
            var operaters = await _operaterService.GetAllOperaterAsync(x => x.Deleted == (int)Deleted.No) ?? new ObservableCollection<Operater>();

            // In demo mode only operators whose Demo flag is true are listed; otherwise every
            // non-deleted operator is.
            if (_demo) // ako je demo == true samo demo korisnici se mogu pojaviti u kombinu
            {
                Operaters = operaters.Where(x => x.Demo == _demo).ToObservableCollection();
            }
            else
            {
                Operaters = operaters.ToObservableCollection();
            }
        }

        public async Task GoBack()
        {
            await NavigationService.NavigateToRootPage();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            if (navigationData is Operater operater)
            {
                // A null Demo flag counts as not demo, so the full list is loaded.
                _demo = operater.Demo.GetValueOrDefault(false);

                // The list is loaded only once; later navigations reuse it, so a change of
                // demo mode after the first load does not refilter.
                if (Operaters != null && !Operaters.Any())
                {
                    await LoadData();
                }

                // When the passed operator has a code, that operator is preselected if listed,
                // or typed into the fields if not.
                if (!string.IsNullOrWhiteSpace(operater.InternalCode)) // ako je postavljen korisnik da otkljuca
                {
                    var listedOperater = _operaters.FirstOrDefault(x => x.InternalCode == operater.InternalCode); // da li je korisnik u comboboxu
                    if (listedOperater != null) // ako je u combobox-u postalji se na spremne za login
                    {
                        SelectedOperater = listedOperater;
                        Password = operater.Password;
                    }
                    else // ako nije u combobox-u upisu se korisnik u polja za login
                    {
                        Code = operater.InternalCode;
                        Password = operater.Password;
                    }
                }
                else // v:0.40 novi zahtev ako je olean da se otravi lista operatera a da nije upisan operater...na prvi se setuje lista....zato je ubacen i else if via Any
                {
                    // With no code passed, the first listed operator is preselected; an empty
                    // list leaves the fields untouched.
                    if (Operaters.Any()) // ako lista nije prazna
                    {
                        SelectedOperater = Operaters.FirstOrDefault();
                        Password = operater.Password;
                    }
                }
            }
            IsBusy = false;
        }

        public ICommand PrijavaCommand => new Command(async () => await PrijavaAsync());

        /// <summary>
        /// Both code and password must be non-blank before any lookup or sign-in is attempted.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrWhiteSpace(_code)) // v:0.27b kada nije validno izlai odma
                return false;

            if (string.IsNullOrWhiteSpace(_password))
                return false;

            return true;
        }

        private async Task PrijavaAsync()
        {
            if (!Validate())
            {
                return;
            }
            // Sign-in is matched on the typed code, not on the list selection, so a typed code
            // wins over whatever is picked.
            _selectedOperater = _operaters.FirstOrDefault(x => x.InternalCode == Code);

            // An unknown code or wrong password does nothing: no message is shown and the screen
            // stays open.
            if (_selectedOperater != null && _selectedOperater.Password == Password)
            {
                // The signed-in operator is published to subscribers before navigating back to the
                // root page.
                MessagingCenter.Send(_selectedOperater, AppSettings.Settings.SelectedOperaterOperaterViewModel);
                await NavigationService.NavigateToRootPage();
            }
        }

        // v:0.27b - trazenje
        private void Trazi()
        {
            // Searching also waits for a non-blank password, so typing a code alone selects
            // nothing.
            if (!Validate())
            {
                return;
            }

            var found = _operaters.FirstOrDefault(x => x.InternalCode == Code);

            if (found != null)
            {
                SelectedOperater = found;
            }
        }
    }
}
