using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MiniPOS.Services;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: busy flag, page title, the swiped row index and the dialog and
    /// navigation services from the ViewModelLocator.
    /// </summary>
    public abstract class ViewModelBase : BindableObject
    {
        protected readonly IDialogService DialogService;
        protected readonly INavigationService NavigationService;

        private bool _isBusy;
        private string _pageTitle;
        private int _itemIndex = -1;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set { _pageTitle = value; RaisePropertyChanged(() => PageTitle); }
        }

        public int ItemIndex
        {
            get { return _itemIndex; }
            set { _itemIndex = value; RaisePropertyChanged(() => ItemIndex); }
        }

        protected ViewModelBase()
        {
            DialogService = ViewModelLocator.Resolve<IDialogService>();
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
        }

        /// <summary>
        /// Called by the NavigationService with the argument of the navigation call.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            return Task.FromResult(false);
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression;
            if (member == null && property.Body is UnaryExpression unary)
                member = unary.Operand as MemberExpression;
            OnPropertyChanged((member?.Member as PropertyInfo)?.Name ?? member?.Member.Name);
        }
    }
}
