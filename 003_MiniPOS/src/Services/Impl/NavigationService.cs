/*
 * Navigates by view model type. CreatePage maps the view model's full name to a view type in the
 * same assembly, builds that view and makes sure its BindingContext is a matching view model. The
 * page is then pushed onto the detail, modal or popup stack. Only after the push is the view
 * model's InitializeAsync awaited with the parameter. Detail pushes go to DetailNavigation, which
 * prefers the NavigationPage detail of a MasterDetailPage. The root and removal methods pop modals
 * or detail pages, checking stack counts first so that an empty stack is left alone.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MiniPOS.Services.Impl
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// The navigation of the detail page of the root flyout page (NavigationView), else of the
        /// main page.
        /// </summary>
        protected INavigation DetailNavigation
        {
            get
            {
                var mainPage = Application.Current.MainPage;
                // Only a detail that is a NavigationPage gives a usable stack; any other main page
                // falls back to its own Navigation.
                if (mainPage is MasterDetailPage navigationView && navigationView.Detail is NavigationPage detail)
                {
                    return detail.Navigation;
                }
                return mainPage.Navigation;
            }
        }

        public async Task NavigateToAsync<TViewModel>(object parameter = null)
        {
            var page = CreatePage(typeof(TViewModel));
            await DetailNavigation.PushAsync(page);
            // Initialization runs after the push, so the page is already shown while
            // InitializeAsync runs; an exception it throws reaches the caller after navigation.
            await InitializePageAsync(page, parameter);
        }

        public async Task NavigateToModalAsync<TViewModel>(object parameter = null)
        {
            var page = CreatePage(typeof(TViewModel));
            await Application.Current.MainPage.Navigation.PushModalAsync(page);
            await InitializePageAsync(page, parameter);
        }

        public async Task<PopupPage> NavigateToPopupAsync<TViewModel>(object parameter = null)
        {
            // The as cast yields null for a view that is not a PopupPage, and the next check turns
            // that into an exception.
            var page = CreatePage(typeof(TViewModel)) as PopupPage;
            if (page == null)
            {
                throw new Exception($"{typeof(TViewModel).Name} has no popup page");
            }
            await PopupNavigation.Instance.PushAsync(page);
            await InitializePageAsync(page, parameter);
            return page;
        }

        public async Task NavigateToRootPage()
        {
            var mainPage = Application.Current.MainPage;
            // Modals sit above the detail stack, so the loop pops them until the modal stack is
            // empty before the detail stack goes back to its root.
            while (mainPage.Navigation.ModalStack.Count > 0)
            {
                await mainPage.Navigation.PopModalAsync();
            }
            await DetailNavigation.PopToRootAsync();
        }

        public async Task RemoveLastFromBackStackAsync()
        {
            var navigation = DetailNavigation;
            // The root page is never popped: with a single page on the stack, nothing happens.
            if (navigation.NavigationStack.Count > 1)
            {
                await navigation.PopAsync();
            }
        }

        public async Task RemoveModalAsync()
        {
            var navigation = Application.Current.MainPage.Navigation;
            if (navigation.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Builds the view named like the view model. A view that does not wire its own view
        /// model gets one from the ViewModelLocator.
        /// </summary>
        protected Page CreatePage(Type viewModelType)
        {
            // Example: MiniPOS.ViewModels.OrderViewModel becomes MiniPOS.Views.OrderViewModel, and
            // the next line trims it to MiniPOS.Views.OrderView.
            var viewName = viewModelType.FullName.Replace(".ViewModels.", ".Views.");
            // Always cuts the last five characters, whatever the name ends with.
            viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            var viewAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            // The assembly-qualified name makes Type.GetType search the view model's assembly, so
            // the view must live there; otherwise null leads to the exception below.
            var viewType = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewAssemblyName));
            if (viewType == null)
            {
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }

            var page = Activator.CreateInstance(viewType) as Page;
            // A view that already set its own view model of exactly this type keeps it; a missing
            // one or one of any other type, subclasses included, is replaced by the locator's.
            if (page.BindingContext == null || page.BindingContext.GetType() != viewModelType)
            {
                page.BindingContext = ViewModelLocator.Resolve(viewModelType);
            }
            return page;
        }

        protected Task InitializePageAsync(Page page, object parameter)
        {
            // A BindingContext that is not a ViewModelBase gives a completed task, so navigation
            // still finishes without initialization.
            return (page.BindingContext as ViewModelBase)?.InitializeAsync(parameter) ?? Task.CompletedTask;
        }
    }
}
