/*
 * Takes a receipt number, date and amount, passes them to the injected IFiskalizacijaManager to
 * generate an Ikof, and exposes the result with its business unit and TCR codes as bindable
 * properties. Each setter raises a property-changed notification so bound views refresh.
 * KreirajIkofCommand runs the generation, and GoBack returns to the root page.
 */
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class KreirajIkofViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor and used only by KreirajAsync.
        /// </summary>
        private readonly IFiskalizacijaManager _fiskalizacijaManager;

        private string _brojRacuna;
        private DateTime _datum;
        private decimal _iznos;
        private string _ikof;
        private string _tcrCode;
        private string _businessUnitCode;

        public KreirajIkofViewModel(IFiskalizacijaManager fiskalizacijaManager) : base()
        {
            _fiskalizacijaManager = fiskalizacijaManager;
        }

        public string BrojRacuna
        {
            get => _brojRacuna;
            set { _brojRacuna = value;
                RaisePropertyChanged(() => BrojRacuna); }
        }

        public DateTime Datum
        {
            get => _datum;
            set { _datum = value;
                RaisePropertyChanged(() => Datum); }
        }

        public decimal Iznos
        {
            get => _iznos;
            set { _iznos = value;
                RaisePropertyChanged(() => Iznos); }
        }

        public string BusinessUnitCode
        {
            get => _businessUnitCode;
            set { _businessUnitCode = value;
                RaisePropertyChanged(() => BusinessUnitCode); }
        }


        public string TcrCode
        {
            get => _tcrCode;
            set { _tcrCode = value;
                RaisePropertyChanged(() => TcrCode); }
        }

        public string Ikof
        {
            get => _ikof;
            set { _ikof = value;
                RaisePropertyChanged(() => Ikof); }
        }




        public async Task GoBack()
        {
            await NavigationService.NavigateToRootPage();

           
        }

        /// <summary>
        /// A new Command is created each time this property is read.
        /// </summary>
        public ICommand KreirajIkofCommand => new Command(async () =>
        {
             await KreirajAsync();

        });

        private async Task KreirajAsync()
        {
            // Uses whatever Datum, BrojRacuna and Iznos hold when the command runs, so these must
            // be set first. The returned tuple is positional: Item1 is the Ikof, Item2 the
            // business unit code, and Item3 the TCR code.
            var ikof = await _fiskalizacijaManager.GenerateIkofAsync(Datum, BrojRacuna, Iznos);
            this.BusinessUnitCode = ikof.Item2;
            this.TcrCode = ikof.Item3;
            this.Ikof = ikof.Item1;

          

        }
    }
}
