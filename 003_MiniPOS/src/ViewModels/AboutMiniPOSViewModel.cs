/*
 * Backs the about screen. Two commands open the terms of service and privacy policy pages, and the
 * version number shown comes from the platform's IAppVersion service.
 */
using System;
using System.Windows.Input;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;
using MiniPOS.ViewModels.Help;
using System.Threading.Tasks;

namespace MiniPOS.ViewModels
{
    public class AboutMiniPOSViewModel : ViewModelBase
    {

        public ICommand GotoTermsOfServiceCommand => new Command(async () => await GotoTermsOfServiceCommandAsync());
        private async Task GotoTermsOfServiceCommandAsync() => await NavigationService.NavigateToAsync<TermsOfServiceViewModel>();

        public ICommand GotoPrivacyPoliciesCommand => new Command(async () => await GotoPrivacyPoliciesCommandAsync());
        private async Task GotoPrivacyPoliciesCommandAsync() => await NavigationService.NavigateToAsync<PrivacyPoliciesViewModel>();


        /// <summary>
        /// The version is looked up through DependencyService on every read and is not cached
        /// between bindings.
        /// </summary>
        public string VersionNumber => DependencyService.Get<MiniPOS.Services.IAppVersion>().GetVersionNumber();
    }
}
