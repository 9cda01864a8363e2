using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace TinyIoC
{
    /// <summary>
    /// An action to take when a registration already exists
    /// and another one is registered.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Registers a single instance of the implementation by replacing any existing
        /// registration. This is the default action.
        /// </summary>
        RegisterSingle = 0,

        /// <summary>
        /// Registers a multiple instances of the implementation.
        /// </summary>
        RegisterMultiple = 1,

        /// <summary>
        /// Fails the registration with a <see cref="TinyIoCRegistrationException"/>.
        /// </summary>
        Fail = 2,
    }

    /// <summary>
    /// An action to take when a named registration already exists
    /// and another one is registered.
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempts to resolve the named registration and fails over to
        /// attempting an unnamed resolution.
        /// </summary>
        AttemptUnnamedResolution = 0,

        /// <summary>
        /// Fail resolution if the named registration doesn't exist.
        /// Do not attempt an unnamed resolution.
        /// </summary>
        Fail = 1,
    }

    /// <summary>
    /// An action to take if an unregistered type is requested
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve type, even if the type isn't registered.
        /// 
        /// Registered types/options will always take precedence.
        /// </summary>
        AttemptResolve = 0,

        /// <summary>
        /// Fail resolution if type not explicitly registered
        /// </summary>
        Fail = 1,

        /// <summary>
        /// Attempt to resolve unregistered type if requested type is generic
        /// and no registration exists for the specific generic parameters used.
        /// 
        /// Registered types/options will always take precedence.
        /// </summary>
        GenericsOnly = 2,
    }
}

namespace TinyIoC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class TinyIoCRegistrationException : Exception
    {
        public TinyIoCRegistrationException(Type type, string message)
            : base(string.Format("Cannot register type {0}: {1}", type.FullName, message))
        {
        }
    }

    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, Exception innerException = null)
            : base(string.Format("Unable to resolve type: {0}", type.FullName), innerException)
        {
        }
    }

    /// <summary>
    /// Type container: a registration maps a requested type to an implementation type, an instance
    /// or a factory. Implementations are built through their widest constructor whose parameters the
    /// container can resolve. Unregistered concrete classes are resolved the same way.
    /// </summary>
    public sealed partial class TinyIoCContainer
    {
        /// <summary>
        /// Lifetime of a registration: a new object on each Resolve, or one object shared by all.
        /// </summary>
        public sealed class RegisterOptions
        {
            private readonly Registration _registration;

            internal RegisterOptions(Registration registration)
            {
                _registration = registration;
            }

            public RegisterOptions AsSingleton()
            {
                if (_registration.ImplementationType == null)
                    throw new TinyIoCRegistrationException(_registration.RegisterType, "only a type registration can be a singleton");
                _registration.Singleton = true;
                return this;
            }

            public RegisterOptions AsMultiInstance()
            {
                if (_registration.ImplementationType == null)
                    throw new TinyIoCRegistrationException(_registration.RegisterType, "only a type registration can be multi instance");
                _registration.Singleton = false;
                return this;
            }
        }

        internal sealed class Registration
        {
            public Type RegisterType;
            public Type ImplementationType;
            public bool Singleton;
            public object Instance;
            public Func<TinyIoCContainer, object> Factory;
        }

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _lock = new object();

        public RegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            return Register(typeof(RegisterType), typeof(RegisterImplementation));
        }

        public RegisterOptions Register<RegisterType>()
            where RegisterType : class
        {
            return Register(typeof(RegisterType), typeof(RegisterType));
        }

        public RegisterOptions Register<RegisterType>(RegisterType instance)
            where RegisterType : class
        {
            return AddRegistration(new Registration { RegisterType = typeof(RegisterType), Instance = instance, Singleton = true });
        }

        public RegisterOptions Register<RegisterType>(Func<TinyIoCContainer, RegisterType> factory)
            where RegisterType : class
        {
            return AddRegistration(new Registration { RegisterType = typeof(RegisterType), Factory = c => factory(c) });
        }

        public RegisterOptions Register(Type registerType, Type registerImplementation)
        {
            if (registerImplementation.IsAbstract() || registerImplementation.IsInterface() || !registerType.IsAssignableFrom(registerImplementation))
                throw new TinyIoCRegistrationException(registerImplementation, "it is not a concrete type assignable to " + registerType.FullName);
            return AddRegistration(new Registration { RegisterType = registerType, ImplementationType = registerImplementation });
        }

        private RegisterOptions AddRegistration(Registration registration)
        {
            lock (_lock)
                _registrations[registration.RegisterType] = registration;
            return new RegisterOptions(registration);
        }

        public bool CanResolve(Type resolveType)
        {
            lock (_lock)
                if (_registrations.ContainsKey(resolveType))
                    return true;
            return resolveType.IsClass() && !resolveType.IsAbstract() && GetConstructor(resolveType, new HashSet<Type>()) != null;
        }

        public ResolveType Resolve<ResolveType>()
            where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public object Resolve(Type resolveType)
        {
            return Resolve(resolveType, new HashSet<Type>());
        }

        private object Resolve(Type resolveType, HashSet<Type> resolving)
        {
            Registration registration;
            lock (_lock)
                _registrations.TryGetValue(resolveType, out registration);

            if (registration == null)
            {
                if (!resolveType.IsClass() || resolveType.IsAbstract() || resolveType.IsPrimitive() || resolveType == typeof(string))
                    throw new TinyIoCResolutionException(resolveType);
                return Construct(resolveType, resolving);
            }
            if (registration.Factory != null)
                return registration.Factory(this);
            if (!registration.Singleton)
                return Construct(registration.ImplementationType, resolving);

            lock (registration)
            {
                if (registration.Instance == null)
                    registration.Instance = Construct(registration.ImplementationType, resolving);
                return registration.Instance;
            }
        }

        private object Construct(Type implementationType, HashSet<Type> resolving)
        {
            if (!resolving.Add(implementationType))
                throw new TinyIoCResolutionException(implementationType);
            try
            {
                var constructor = GetConstructor(implementationType, resolving);
                if (constructor == null)
                    throw new TinyIoCResolutionException(implementationType);
                var arguments = constructor.GetParameters()
                    .Select(p => Resolve(p.ParameterType, resolving))
                    .ToArray();
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new TinyIoCResolutionException(implementationType, e.InnerException);
            }
            finally
            {
                resolving.Remove(implementationType);
            }
        }

        private ConstructorInfo GetConstructor(Type implementationType, HashSet<Type> resolving)
        {
            return implementationType.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => IsResolvable(p.ParameterType, resolving)));
        }

        private bool IsResolvable(Type type, HashSet<Type> resolving)
        {
            lock (_lock)
                if (_registrations.ContainsKey(type))
                    return true;
            if (!type.IsClass() || type.IsAbstract() || type.IsPrimitive() || type == typeof(string) || resolving.Contains(type))
                return false;
            resolving.Add(type);
            try
            {
                return GetConstructor(type, resolving) != null;
            }
            finally
            {
                resolving.Remove(type);
            }
        }
    }
}
