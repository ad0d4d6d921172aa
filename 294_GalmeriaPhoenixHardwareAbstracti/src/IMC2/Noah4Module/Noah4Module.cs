/*
 * Activates and closes a REM module through an INoahModuleAccessor. Activate runs these steps in
 * order: parse the module id as an integer, initialize the accessor, check the helper's mutex for
 * a copy already running, pass the measurement environment to RemService, then launch the IMC
 * module with RemService.ImcClient. Every failure, thrown exceptions included, becomes
 * ActivationError. A running copy gives AlreadyActive. RemService must be set by a subclass before
 * Activate, because this class never assigns it.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using REM = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.Noah4Module
{
    internal class Noah4Module : IModuleController, IDisposable, ILoggable
    {
        /// <summary>
        /// Protected, so only subclasses can construct it, and they are the ones that assign
        /// RemService.
        /// </summary>
        protected Noah4Module(INoahModuleAccessor noahModuleAccessor, IRemSystemManagerHelper remSystemManagerHelper, ILogging logging = null)
        {
            moduleAccessor = noahModuleAccessor;
            this.remSystemManagerHelper = remSystemManagerHelper;
            Logging = logging;
        }

        public IRemService RemService { get; protected set; }

        public ILogging Logging { get; }

        public ModuleActivationStatus Activate(RemLaunchConfiguration remLaunchConfiguration)
        {
            try
            {
                // Parsing uses the current thread culture with integer style. For example, "12"
                // gives 12, while "abc" or an empty id returns ActivationError before the accessor
                // is touched.
                if (!int.TryParse(remLaunchConfiguration.RemModuleId, System.Globalization.NumberStyles.Integer, System.Threading.Thread.CurrentThread.CurrentCulture, out var remModuleIdAsInt))
                {
                    this.Log().Debug("Error occurred during the activation - couldn't parse RemModuleId");
                    return ModuleActivationStatus.ActivationError;
                }

                var initializationResults = moduleAccessor.TryInitialize(remModuleIdAsInt);

                if (!initializationResults.Success)
                {
                    return ModuleActivationStatus.ActivationError;
                }

                var remModuleMutexId = remSystemManagerHelper.GetMutexId(initializationResults.ModuleName);

                // An empty or null mutex id skips the running check entirely, so activation
                // continues.
                if (!string.IsNullOrEmpty(remModuleMutexId) && remSystemManagerHelper.IsRemModuleAlreadyRunning(remModuleMutexId))
                {
                    this.Log().Debug("Module is already running");
                    return ModuleActivationStatus.AlreadyActive;
                }

                // The environment is set before launch, so the module starts with it already in
                // place. A null RemService throws here, and the catch turns that into
                // ActivationError.
                RemService.SetMeasurementEnvironment(remLaunchConfiguration.MeasurementEnvironment);

                ModuleActivationStatus activationStatus = moduleAccessor.LaunchImcModule(RemService.ImcClient);
                this.Log().Debug($"Module activation status: {activationStatus}");

                return activationStatus;
            }
            catch (Exception exception)
            {
                this.Log().Error("Error occurred during module activation", exception);
                return ModuleActivationStatus.ActivationError;
            }
        }

        public bool Deactivate(string remModuleId)
        {
            try
            {
                // The accessor closes the module regardless of remModuleId. Any exception is
                // logged and reported as false instead of being passed on.
                moduleAccessor.CloseImcModule();
                return true;
            }
            catch (Exception exception)
            {
                this.Log().Error("Error during deactivation", exception);
                return false;
            }
        }

        public void Dispose()
        {
        }

        private readonly INoahModuleAccessor moduleAccessor;
        private readonly IRemSystemManagerHelper remSystemManagerHelper;
    }
}
