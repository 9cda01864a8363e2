/*
 * Builds one TinyIoC container in the static constructor and exposes it through Resolve, so every
 * service, repository and view model in the app comes from the same registrations. ViewModelBase
 * calls Resolve for the dialog and navigation services, and the AutoWireViewModel attached
 * property calls GetViewModelType and then resolves the matched view model as the view's
 * BindingContext. The registrations are finished before any member of the class is used, because a
 * static constructor runs before the first access. Types registered with AsSingleton or as a
 * ready-made instance are shared by every caller that resolves them.
 */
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
        /// <summary>
        /// Filled once by the static constructor and never replaced; all resolution in the app goes
        /// through it.
        /// </summary>
        private static readonly TinyIoCContainer _container;

        /// <summary>
        /// Attached property with a default of false; the change handler does the wiring, so only a
        /// change to true on an Element has any effect.
        /// </summary>
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        /// <summary>
        /// XAML needs a static Get/Set pair named like this to set the attached property as
        /// ViewModelLocator.AutoWireViewModel on a view.
        /// </summary>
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
            _container.Register<SyncDataManager>().AsSingleton();
            // One IMapper is built here from the AutomapperProfilePos profile, and that same
            // instance is handed out on every resolve.
            _container.Register<AutoMapper.IMapper>(new AutoMapper.MapperConfiguration(cfg => cfg.AddProfile(new Automap.AutomapperProfilePos())).CreateMapper());
            _container.Register<ICategoryService, CategoryService>();
            _container.Register<ICustomerService, CustomerService>();
            _container.Register<IDepositService, DepositService>();
            _container.Register<IOperaterService, OperaterService>();
            _container.Register<IOrderService, OrderService>();
            _container.Register<IOrderDetailService, OrderDetailService>();
            _container.Register<IOrderPaymentService, OrderPaymentService>();
            _container.Register<IProductService, ProductService>();
            _container.Register<IPurchaseOrderService, PurchaseOrderService>();
            _container.Register<IPurchaseOrderDetailService, PurchaseOrderDetailService>();
            _container.Register<ISettingsService, SettingsService>();
            _container.Register<ISupplierService, SupplierService>();
            _container.Register<ITaxService, TaxService>();
            _container.Register<IUnitService, UnitService>();
            _container.Register<IUserProfileService, UserProfileService>();
            _container.Register<IFiskalizacijaManager, FiskalizacijaManager>();
            _container.Register<IFiskalizacijaService, FiskalizacijaService>();
            _container.Register<Helpers.IGuidGenerator, Helpers.SequentialGuidGenerator>();
            // The fiscal service gets a logger that drops all output and options built from a
            // default FiscalOptions object, each registered as one ready-made instance.
            _container.Register<Microsoft.Extensions.Logging.ILogger<Fiskalizacija.Services.FiskalizacijaService>>(Microsoft.Extensions.Logging.Abstractions.NullLogger<Fiskalizacija.Services.FiskalizacijaService>.Instance);
            _container.Register<Microsoft.Extensions.Options.IOptions<Fiskalizacija.Models.FiscalOptions>>(Microsoft.Extensions.Options.Options.Create(new Fiskalizacija.Models.FiscalOptions()));

            // Local database
            _container.Register<Infrastructure.DbContext>().AsSingleton();
            // The repositories are registered after DbContext, and classes that take them in their
            // constructors get them from these registrations when resolved.
            _container.Register<Infrastructure.Repository.ICategoryRepository, Infrastructure.Repository.Impl.CategoryRepository>();
            _container.Register<Infrastructure.Repository.ICustomerRepository, Infrastructure.Repository.Impl.CustomerRepository>();
            _container.Register<Infrastructure.Repository.IDepositRepository, Infrastructure.Repository.Impl.DepositRepository>();
            _container.Register<Infrastructure.Repository.IOperaterRepository, Infrastructure.Repository.Impl.OperaterRepository>();
            _container.Register<Infrastructure.Repository.IOrderRepository, Infrastructure.Repository.Impl.OrderRepository>();
            _container.Register<Infrastructure.Repository.IOrderDetailRepository, Infrastructure.Repository.Impl.OrderDetailRepository>();
            _container.Register<Infrastructure.Repository.IOrderPaymentRepository, Infrastructure.Repository.Impl.OrderPaymentRepository>();
            _container.Register<Infrastructure.Repository.IProductRepository, Infrastructure.Repository.Impl.ProductRepository>();
            _container.Register<Infrastructure.Repository.IPurchaseOrderRepository, Infrastructure.Repository.Impl.PurchaseOrderRepository>();
            _container.Register<Infrastructure.Repository.IPurchaseOrderDetailRepository, Infrastructure.Repository.Impl.PurchaseOrderDetailRepository>();
            _container.Register<Infrastructure.Repository.ISettingRepository, Infrastructure.Repository.Impl.SettingRepository>();
            _container.Register<Infrastructure.Repository.IStockBalanceRepository, Infrastructure.Repository.Impl.StockBalanceRepository>();
            _container.Register<Infrastructure.Repository.ISupplierRepository, Infrastructure.Repository.Impl.SupplierRepository>();
            _container.Register<Infrastructure.Repository.ITaxRepository, Infrastructure.Repository.Impl.TaxRepository>();
            _container.Register<Infrastructure.Repository.IUnitRepository, Infrastructure.Repository.Impl.UnitRepository>();
            _container.Register<Infrastructure.Repository.IUnitConverterRepository, Infrastructure.Repository.Impl.UnitConverterRepository>();
            _container.Register<Infrastructure.Repository.IUserProfileRepository, Infrastructure.Repository.Impl.UserProfileRepository>();
            // The fiscal repository interfaces from the Fiskalizacija namespace are mapped to
            // implementations in this app's Infrastructure namespace.
            _container.Register<Fiskalizacija.Data.IFiscalSettingsRepository, Infrastructure.Repository.FiscalImpl.FiscalSettingsRepository>();
            _container.Register<Fiskalizacija.Data.ICertificateRepository, Infrastructure.Repository.FiscalImpl.CertificateRepository>();
            _container.Register<Fiskalizacija.Data.IBillRepostitory, Infrastructure.Repository.FiscalImpl.BillRepostitory>();
            _container.Register<Fiskalizacija.Data.IDepositRepostitory, Infrastructure.Repository.FiscalImpl.DepositRepostitory>();
            _container.Register<Fiskalizacija.Data.ISellerRepository, Infrastructure.Repository.FiscalImpl.SellerRepository>();
        }

        /// <summary>
        /// A type that cannot be resolved makes TinyIoC throw instead of returning null.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Non-generic form for types known only at run time, as OnAutoWireViewModelChanged uses.
        /// </summary>
        public static object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        /// <summary>
        /// The view model type named like the view type, or null.
        /// </summary>
        public static Type GetViewModelType(Type viewType)
        {
            // Example: MiniPOS.Views.Managements.CategoryView becomes
            // MiniPOS.ViewModels.Managements.CategoryView here, and the format below adds the
            // Model suffix; every ".Views." segment in the full name is replaced.
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            // The view model is looked up in the view's own assembly, so the assembly-qualified
            // name is built from it.
            var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);
            // Type.GetType returns null when no such type exists, which the caller treats as no
            // view model.
            return Type.GetType(viewModelName);
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Non-Element bindables and a value set back to false are ignored; nothing is unwired.
            var view = bindable as Element;
            if (view == null || !(bool)newValue)
            {
                return;
            }

            var viewModelType = GetViewModelType(view.GetType());
            // A view without a matching view model keeps whatever BindingContext it already has.
            if (viewModelType == null)
            {
                return;
            }
            // The container builds the view model and fills its constructor parameters from the
            // registrations above, as with the services that ExportDataPopupViewModel takes.
            view.BindingContext = _container.Resolve(viewModelType);
        }
    }
}
