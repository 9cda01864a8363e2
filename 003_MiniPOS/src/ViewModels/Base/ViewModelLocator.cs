using System;
using System.Globalization;
using System.Reflection;
using MiniPOS.Services;
using MiniPOS.Services.Impl;
using TinyIoC;
using Xamarin.Forms;

namespace MiniPOS.ViewModels.Base
{
    /// <summary>
    /// Holds the container. A view with AutoWireViewModel="true" gets the view model named like it
    /// (MiniPOS.Views[.X].FooView gets MiniPOS.ViewModels[.X].FooViewModel) as its BindingContext.
    /// </summary>
    public static class ViewModelLocator
    {
        private static readonly TinyIoCContainer _container;

        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        static ViewModelLocator()
        {
            _container = new TinyIoCContainer();

            // Services
            _container.Register<INavigationService, NavigationService>().AsSingleton();
            _container.Register<IDialogService, DialogService>().AsSingleton();
            _container.Register<IRequestService, RequestService>().AsSingleton();
            _container.Register<IRequestXmlService, RequestXmlService>().AsSingleton();
            _container.Register<IAuthenticationService, AuthenticationService>().AsSingleton();
            _container.Register<IMiniPosService, MiniPosService>().AsSingleton();

            // View models
        }

        public static T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        public static object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        /// <summary>
        /// The view model type named like the view type, or null.
        /// </summary>
        public static Type GetViewModelType(Type viewType)
        {
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);
            return Type.GetType(viewModelName);
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            if (view == null || !(bool)newValue)
            {
                return;
            }

            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return;
            }
            view.BindingContext = _container.Resolve(viewModelType);
        }
    }
}
