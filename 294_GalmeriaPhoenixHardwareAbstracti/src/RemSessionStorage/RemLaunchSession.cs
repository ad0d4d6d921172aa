using System;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage
{
    /// <summary>
    /// Represents IMC REM launch sessions.
    /// </summary>
    /// <seealso cref="IRemServiceCallback"/>
    /// <seealso cref="ILoggable"/> 
    /// <seealso cref="ISession"/> 
    public class RemLaunchSession : IRemServiceCallback, ILoggable, ISession
    {
        /// <summary>
        /// Records the failure status set by DeactivateOnError. While it holds REM_FAILED or
        /// REM_LOST_CONNECTION, later status events are still forwarded to the callback, but an
        /// error is logged with them. ActivateModule resets it to REM_INACTIVE.
        /// </summary>
        private RemConnectionStatus connectionStatus = RemConnectionStatus.REM_INACTIVE;

        /// <summary>
        /// The module initialization timeout in milliseconds
        /// </summary>
        private const int ModuleInitializationTimeout = 20000;

        /// <summary>
        /// Indicates that an event has occurred. The waiting thread is released and an event is automatically reset.
        /// </summary>
        private AutoResetEvent? autoResetEvent;

        // flag used to determine whether the module init timeout should be ignored or not
        // required since AutoResetEvent doesn't have the possibily to define an additional threaded callback, fires when work in WaitOne finish BUT
        // does not get canceled when WaitOne finishes
        private bool ignoreModuleInitTimeout;

        /// <summary>
        /// Gets or sets configuration for IMC REM launch.
        /// </summary>
        /// <remarks>
        /// If <see cref="RemLaunchConfiguration"/> has value, IMC REM will be automatically launched when
        /// normal (non launch) session is opened.
        /// <seealso cref="RemLaunchConfiguration"/>
        /// </remarks>
        public RemLaunchConfiguration? RemLaunchConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the last <see cref="RemSystemState"/> received from IMC REM.
        /// </summary>
        public RemSystemState? RemSystemState { get; set; }

        /// <summary>
        /// Gets or sets the IMC REM system callback interface.
        /// </summary>
        /// <remarks>
        /// <see cref="IRemSystemCallback"/> is result of REM session opening.
        /// </remarks>
        public IRemSystemCallback? RemSystemCallback { get; set; }

        /// <summary>
        /// Gets or sets the IMC REM module controller for this session.
        /// </summary>
        /// <remarks>
        /// <see cref="IModuleController"/> is result of REM session open is called with <see cref="RemLaunchConfiguration"/>
        /// parameter not set to default value.
        /// <seealso cref="RemLaunchConfiguration"/>
        /// </remarks>
        public IModuleController? ModuleController { get; set; }

        /// <summary>
        /// Gets or sets the interface of IMC REM service from IMC2 Office named pipe proxy.
        /// </summary>
        /// <remarks>
        /// <see cref="IRemService"/> is result of REM session open is called with <see cref="RemLaunchConfiguration"/>
        /// parameter not set to default value.
        /// <seealso cref="RemLaunchConfiguration"/>
        /// </remarks>
        public IRemService? RemService { get; set; }

        /// <summary>
        /// Gets or sets the flag determining if IMC REM module is activated.
        /// </summary>
        /// <remarks>
        /// Setting of flag actually doesn't activate IMC REM module, because it depends on other parameters to determine
        /// which way IMC REM should start.
        /// </remarks>
        public bool IsModuleActive { get; set; }

        /// <summary>
        /// Gets or sets the session id.
        /// </summary>
        /// <remarks>
        /// Session id is result of REM session open.
        /// </remarks>
        public string? SessionId { get; set; }

        /// <summary>
        /// Gets or sets the logging properties.
        /// </summary>
        public ILogging? Logging { get; set; }


        /// <summary>
        /// Activate module based on RemLaunchConfiguration.
        /// </summary>
        public void ActivateModule()
        {
            // Clears any failure left by an earlier activation, so that later status events are
            // not logged as errors.
            connectionStatus = RemConnectionStatus.REM_INACTIVE;

            if (RemLaunchConfiguration == null)
            {
                // The configuration is passed to Activate and its RemModuleId is used on
                // deactivation, so activation cannot go ahead without it.
                throw new ArgumentNullException(
                    $"{nameof(ActivateModule)}: {nameof(RemLaunchConfiguration)} cannot be null.");
            }

            // The event is created lazily because DeactivateModule disposes it and sets it to
            // null. Each activation after a deactivation therefore needs a new one.
            if (autoResetEvent == null)
            {
                autoResetEvent = new AutoResetEvent(false);
            }

            // Both flags are reset before Activate is called, so that a signal or timeout left
            // over from an earlier attempt cannot release this wait or be ignored.
            ignoreModuleInitTimeout = false;
            autoResetEvent.Reset();

            // The three early-return cases never wait. Any other status falls through and blocks
            // the calling thread for up to 20000 ms until REM_CONNECTED signals the event.
            switch (ModuleController!.Activate(RemLaunchConfiguration))
            {
                case ModuleActivationStatus.MODULE_ALREADY_RUNNING:
                    this.Log().Error($"{nameof(ActivateModule)}: Module is already running. Deactivating module.");
                    // An already running module is reported to the callback as
                    // REM_LOST_CONNECTION, not REM_FAILED.
                    DeactivateOnError(RemConnectionStatus.REM_LOST_CONNECTION);

                    return;

                case ModuleActivationStatus.MODULE_ERRORED:
                    this.Log().Error($"{nameof(ActivateModule)}: ErrorOccurred. Deactivating module.");
                    DeactivateOnError(RemConnectionStatus.REM_FAILED);

                    return;

                // The module was active before this call, so no REM_CONNECTED event will come to
                // release the wait. REM_ACTIVE is reported to the callback directly instead.
                case ModuleActivationStatus.MODULE_ACTIVE_ALREADY:
                    this.Log().Info($"{nameof(ActivateModule)}: Module activated.");

                    IsModuleActive = true;
                    RemSystemCallback!.RemSystemStatusChanged(SessionId!,
                        new RemSystemState { RemConnectionStatus = RemConnectionStatus.REM_ACTIVE });

                    return;
            }

            // wait automatically resets to unsignaled when proper signal is received or WaitOne times out
            if (!autoResetEvent.WaitOne(ModuleInitializationTimeout))
            {
                // ignore a possible call while WaitOne is closed after proper release signal
                if (!ignoreModuleInitTimeout)
                {
                    // The timeout deactivates the module and reports REM_FAILED. If a failure path
                    // already ran, ignoreModuleInitTimeout is set and this step is skipped, so the
                    // failure is not reported twice.
                    this.Log().Error($"{nameof(ActivateModule)}: Initialization Timeout. Deactivating module.");
                    DeactivateOnError(RemConnectionStatus.REM_FAILED);
                }
            }

        }

        /// <summary>
        /// Deactivates the module and frees up resources.
        /// </summary>
        public void DeactivateModule()
        {
            // ReSharper disable once InconsistentlySynchronizedField
            autoResetEvent?.Dispose();
            // The field is set to null so that the next ActivateModule creates a new event instead
            // of using a disposed one.
            autoResetEvent = null;

            if (ModuleController == null)
            {
                this.Log().Error($"{nameof(DeactivateModule)}: Deactivation aborted. ModuleController is not defined.");
                return;
            }

            // The configuration must still be set here, because its RemModuleId identifies the
            // module to deactivate.
            ModuleController.Deactivate(RemLaunchConfiguration!.RemModuleId);
            ModuleController.Dispose();
            RemService = null;
        }

        /// <summary>
        /// Notifies the status of the REM Probe Guide.
        /// </summary>
        public void RemActivityStatusChanged(RemActivityState remActivityState)
        {
            // Launch sessions do not handle activity or probe-guide events. Calling any of these
            // members throws.
            throw new NotSupportedException($"{nameof(RemActivityStatusChanged)}: is not supported.");
        }

        /// <summary>
        /// Notifies the status of the REM connection and Module.
        /// </summary>
        /// <remarks>
        /// There are five possible types of events:
        /// REM_CONNECTING   - if Status == REM_CONNECTING, this is the first event when connection process starts.
        /// REM_CONNECTED    - if Status == REM_CONNECTED after a ‘REM_CONNECTING’ event. This event is fired if REM
        ///                    successfully connects to the IMC2, is in Main Menu State and Module is active.
        /// REM_INACTIVE     - Other value as ‘REM_CONNECTED’. Module deactivation. If this is the first event after
        ///                    ‘REM_CONNECTING’ event, the deactivation is regular since the module is not active.
        /// REM_FAILED,      - if Status == REM_INACTIVE and it is event after ‘REM_CONNECTED’ event. If the module is
        ///                    still active at that point, something has gone wrong.
        /// REM_LOST_CONNECTION - if MeasStatus == REM_LOST_CONNECTION, Module deactivation.
        /// </remarks>
        /// <param name="remSystemState">IMC REM system status.</param>
        public void RemSystemStatusChanged(RemSystemState remSystemState)
        {
            RemSystemState = remSystemState;

            // REM_FAILED and a lost connection return early because DeactivateOnError has already reported the status.
            // Any other status reaches the callback at the end of this method.
            switch (RemSystemState.RemConnectionStatus)
            {
                case RemConnectionStatus.REM_CONNECTED:
                    this.Log().Debug($"{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemSystemState.RemConnectionStatus}. Module is active.");

                    IsModuleActive = true;
                    // This releases the WaitOne in ActivateModule. If the event was never created,
                    // or was disposed by DeactivateModule, the null-forgiving access throws.
                    autoResetEvent!.Set();
                    break;

                case RemConnectionStatus.REM_INACTIVE:
                    this.Log().Debug($"{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemSystemState.RemConnectionStatus}. Deactivating module.");

                    // DeactivateModule disposes the wait event. An REM_CONNECTED event that
                    // arrives after this would find it null.
                    DeactivateModule();
                    IsModuleActive = false;
                    break;
                case RemConnectionStatus.REM_FAILED:
                    this.Log().Error($"{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemSystemState.RemConnectionStatus}. Deactivating.");

                    DeactivateOnError(RemConnectionStatus.REM_FAILED);

                    return;

                case RemConnectionStatus.REM_LOST_CONNECTION:
                case RemConnectionStatus.Lost:
                    this.Log().Error($"{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemSystemState.RemConnectionStatus}. Deactivating.");

                    DeactivateOnError(RemConnectionStatus.REM_LOST_CONNECTION);

                    return;
            }

            // just log status not triggered to callback receiver
            if (this.connectionStatus == RemConnectionStatus.REM_FAILED || this.connectionStatus == RemConnectionStatus.REM_LOST_CONNECTION)
            {
                this.Log().Error($"{nameof(RemSystemStatusChanged)}: Disconnected not triggered. Current RemConnectionStatus: {this.connectionStatus}");
            }

            // Unlike RemSession, this forwards the status even after a recorded failure; the check
            // above only adds a log entry.
            RemSystemCallback?.RemSystemStatusChanged(SessionId!, RemSystemState);
        }

        /// <summary>
        /// Notifies that an error occurred.
        /// </summary>
        public void ErrorOccurred(RemErrorDescriptor remErrorDescriptor)
        {
            this.Log().Error($"{nameof(ErrorOccurred)}: Error info: (Category: {remErrorDescriptor.Category}, Message: {remErrorDescriptor.Message})");

            // A new descriptor is built with only Category and Message copied, so the receiver
            // never gets the instance that came from the service.
            RemSystemCallback?.ErrorOccurred(SessionId!, new RemErrorDescriptor
            {
                Category = remErrorDescriptor.Category,
                Message = remErrorDescriptor.Message
            });
        }

        /// <summary>
        /// Shared failure path. It marks the wait timeout as handled, records the status,
        /// disconnects and deactivates, then always reports the status to the callback.
        /// </summary>
        private void DeactivateOnError(RemConnectionStatus remConnectionStatus)
        {
            try
            {
                // This is set first so that a timeout racing with this path is ignored, even if
                // Disconnect or DeactivateModule throws below.
                this.ignoreModuleInitTimeout = true;
                this.connectionStatus = remConnectionStatus;
                // If RemService is null, this throws and the catch swallows it. DeactivateModule
                // is then skipped, but the status is still reported.
                RemService!.Disconnect();
                DeactivateModule();
            }
            catch (Exception)
            {
                /*ignore exception*/
            }

            RemSystemCallback?.RemSystemStatusChanged(SessionId!,
                new RemSystemState { RemConnectionStatus = remConnectionStatus });
        }

        public void RemCapabilityStatusChanged(RemCapability capability, RemCapabilityValue value)
        {
            RemSystemCallback?.RemSystemCapabilityStatusChanged(SessionId!, capability, value);
        }

        public void PrescriptionDataRequested()
        {
            RemSystemCallback?.PrescriptionDataRequested(SessionId!);
        }

        public void TargetRequested(RequestTargetInfo requestTargetInfo)
        {
            RemSystemCallback?.TargetRequested(SessionId!, requestTargetInfo);
        }

        public void StoreDataCompleted(bool result)
        {
            RemSystemCallback?.StoreDataCompleted(SessionId!, result);
        }

        public void ProbeGuideClosed()
        {
            throw new NotSupportedException($"{nameof(ProbeGuideClosed)}: is not supported.");
        }

        public void ProbeGuideStaleData()
        {
            throw new NotSupportedException($"{nameof(ProbeGuideStaleData)}: is not supported.");
        }

        public void ProbeGuideStatus(ProbeGuideStatus status, Phoenix.StrictSide? side)
        {
            throw new NotSupportedException($"{nameof(ProbeGuideStatus)}: is not supported.");
        }

        public void ProbeGuideValue(double distance, bool isPlacementCorrect)
        {
            throw new NotSupportedException($"{nameof(ProbeGuideValue)}: is not supported.");
        }
    }
}
