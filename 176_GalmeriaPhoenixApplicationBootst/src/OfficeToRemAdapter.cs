/*
 * Adapts the office IMC accessor to INoahModuleAccessor, so modules are initialized, launched and
 * closed through the office connection. ConnectWithOfficeSystem stores a delegate that supplies
 * the connection key, and it must be called before any other method. Each operation then asks the
 * provider for an accessor using the current key. When there is no accessor for the key, the
 * method logs an error and returns a failure value, or simply returns. The class is exported under
 * both the interface and its own type as a singleton.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using RemServiceAccessor = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using System;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// The office to rem adapter.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.INoahModuleAccessor" />
    [Export(typeof(INoahModuleAccessor), typeof(OfficeToRemAdapter), IsSingleton = true)]
    public class OfficeToRemAdapter : INoahModuleAccessor, ILoggable
    {
        private readonly IOfficeImcAccessorProvider accessorProvider;
        private readonly Lazy<ILogging<OfficeToRemAdapter>> logging;
        /// <summary>
        /// Set only by ConnectWithOfficeSystem; it is invoked on every operation rather than once.
        /// </summary>
        private Func<OfficeConnectionKey> connectionKeyProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeToRemAdapter"/> class.
        /// </summary>
        /// <param name="accessorProvider">The accessor provider.</param>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public OfficeToRemAdapter(
            IOfficeImcAccessorProvider accessorProvider,
            [Instance(IsOptional = true)] Lazy<ILogging<OfficeToRemAdapter>> logging = null)
        {
            this.accessorProvider = accessorProvider;
            this.logging = logging;
        }

        private IOfficeImcAccessor GetImcAccessor()
        {
            // The key delegate is called on every operation, so a change in the key it returns
            // takes effect on the next call. Calling this before ConnectWithOfficeSystem invokes a
            // null delegate and throws NullReferenceException.
            return accessorProvider.GetImcAccessor(connectionKeyProvider());
        }

        /// <inheritdoc />
        public void ConnectWithOfficeSystem(Func<OfficeConnectionKey> connectionKeyFunc)
        {
            connectionKeyProvider = connectionKeyFunc;
        }

        /// <inheritdoc />
        public NoahModuleInitializationResults TryInitialize(int moduleId)
        {
            var imcAccessor = GetImcAccessor();
            if (imcAccessor == null)
            {
                this.Log().Error("ImcAccessor does not exist for given connection key. Ensure it is not used under standalone.");
                // A default-constructed result is returned, which carries no module name and
                // whatever Success defaults to.
                return new NoahModuleInitializationResults();
            }

            var imcModule = imcAccessor.InitializeModuleForImc(moduleId);

            // The check skips building the interpolated string when debug logging is off.
            if (this.Log().IsDebugEnabled)
            {
                this.Log().Debug(
                    $"{nameof(this.TryInitialize)}({moduleId}): {imcModule?.ModuleName}, Exists={imcModule?.Exists}");
            }
            
            // Success is true only when a module came back and its Exists is true. A null module
            // gives ModuleName null and Success false.
            return new NoahModuleInitializationResults
            {
                ModuleName = imcModule?.ModuleName,
                Success = imcModule?.Exists ?? false
            };
        }

        /// <inheritdoc />
        public RemServiceAccessor.ModuleActivationStatus LaunchImcModule(object clientCallbackObject)
        {
            var imcAccessor = GetImcAccessor();
            if (imcAccessor == null)
            {
                this.Log().Error("ImcAccessor does not exist for given connection key. Ensure it is not used under standalone.");
                return RemServiceAccessor.ModuleActivationStatus.Error;
            }

            var imcLaunchStatus = imcAccessor.LaunchImcModule(clientCallbackObject);
            if (this.Log().IsDebugEnabled)
            {
                this.Log().Debug($"{nameof(this.LaunchImcModule)}: {imcLaunchStatus}");
            }

            // Launched maps to Success and Blocked maps to AlreadyBlocked. Every other status,
            // including ones added later, maps to Error.
            switch (imcLaunchStatus)
            {
                case ImcLaunchStatus.Launched:
                    return RemServiceAccessor.ModuleActivationStatus.Success;
                case ImcLaunchStatus.Blocked:
                    return RemServiceAccessor.ModuleActivationStatus.AlreadyBlocked;
                default:
                    return RemServiceAccessor.ModuleActivationStatus.Error;
            }
        }

        /// <inheritdoc />
        public void CloseImcModule()
        {
            var imcAccessor = GetImcAccessor();
            if (imcAccessor == null)
            {
                // With no accessor, closing is skipped after logging; no exception is raised.
                this.Log().Error("ImcAccessor does not exist for given connection key. Ensure it is not used under standalone.");
                return;
            }

            this.Log().Debug("CloseImcModule");
            imcAccessor.CloseImcModule();
        }

        /// <inheritdoc />
        public ILogging Logging => logging?.Value;
    }
}
