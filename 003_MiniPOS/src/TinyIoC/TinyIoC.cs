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
