/*
 * Backs a dashboard screen with four commands, each awaiting NavigationService.NavigateToAsync for
 * one view model. KasaCommand opens MainViewModel, while the other three commands all open
 * DailySaleReportViewModel.
 */
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using MiniPOS.Services;
using MiniPOS.Models;
using MiniPOS.ViewModels.Reports;

namespace MiniPOS.ViewModels
{
    public class DashboardViewModel : ViewModelBase
    {
        public DashboardViewModel()
        {


        }

        /// <summary>
        /// Because this property is expression-bodied, every read builds a new Command. Its async
        /// lambda awaits the navigation inside the command handler.
        /// </summary>
        public ICommand KasaCommand => new Xamarin.Forms.Command(async () => await KasaAsync());
        private async Task KasaAsync()
        {
            await NavigationService.NavigateToAsync<MainViewModel>();
        }

        public ICommand ZakljucenjaCommand => new Xamarin.Forms.Command(async () => await ZakljucenjaAsync());
        private async Task ZakljucenjaAsync()
        {
            await NavigationService.NavigateToAsync<DailySaleReportViewModel>();
        }

        public ICommand ManagerCommand => new Xamarin.Forms.Command(async () => await ManagerAsync());
        /// <summary>
        /// This goes to the same view model as ZakljucenjaAsync and ReportsAsync.
        /// </summary>
        private async Task ManagerAsync()
        {
            await NavigationService.NavigateToAsync<DailySaleReportViewModel>();
        }

        public ICommand ReportsCommand => new Xamarin.Forms.Command(async () => await ReportsAsync());
        private async Task ReportsAsync()
        {
            await NavigationService.NavigateToAsync<DailySaleReportViewModel>();
        }
    }
}
