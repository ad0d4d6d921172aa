using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage
{
    /// <summary>
    /// Represents IMC REM session.
    /// </summary>
    /// <seealso cref="IRemServiceCallback"/>
    /// <seealso cref="ILoggable"/>
    /// <seealso cref="ISession"/>
    public class RemSession : IRemServiceCallback, ILoggable, ISession
    {
        /// <summary>
        /// Holds REM_FAILED or REM_LOST_CONNECTION after a failure path has run. Until
        /// ActivateModule resets it, ordinary status events are suppressed rather than forwarded.
        /// </summary>
        private RemConnectionStatus tempConnectionStatus = RemConnectionStatus.REM_INACTIVE;

        /// <summary>
        /// The module initialization timeout in milliseconds
        /// </summary>
        private const int ModuleInitializationTimeout = 30000;

        /// <summary>
        /// Gets or sets the vocal effort. One of enumeration <see cref="VocalEffort"/>.
        /// </summary>
        public VocalEffort VocalEffort { get; set; } = VocalEffort.Normal;

        /// <summary>
        /// Timeout and time up handler, monitors IMC2's start up process.
        /// </summary>
        private ICountdownTimer? moduleActivationTimer;

        /// <summary>
        /// Injected so that tests can replace the activation countdown.
        /// </summary>
        private readonly ITimerProvider timerProvider;
        /// <summary>
        /// Starts with every RemCapability value set to Unknown. Capabilities is rebuilt as an
        /// array snapshot from this map on every change.
        /// </summary>
        private readonly Dictionary<RemCapability, RemCapabilityValue> capabilities;

        /// <summary>
        /// Gets or sets the logging properties.
        /// </summary>
        public ILogging? Logging { get; set; }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        /// <remarks>
        /// Session id is result of REM session open.
        /// </remarks>
        public string? SessionId { get; }

        /// <summary>
        /// Gets or sets the flag determining if IMC REM module is activated.
        /// </summary>
        /// <remarks>
        /// Setting of flag actually doesn't activate IMC REM module, because it depends on other parameters to determine
        /// which way IMC REM should start.
        /// </remarks>
        public bool IsModuleActive { get; private set; }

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
        /// Gets or sets the IMC REM capabilities.
        /// </summary>
        public RemSystemCapability[] Capabilities { get; private set; }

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
        /// Gets or sets the current activity type.
        /// </summary>
        public RemActivityType CurrentActivityType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemSession"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="timerProvider">An implementation of the <see cref="ITimerProvider" />.</param>
        public RemSession(string sessionId, ITimerProvider timerProvider)
        {
            this.SessionId = sessionId;
            this.timerProvider = timerProvider;

            // Each enum value gets an entry, so the first snapshot lists all capabilities. If an
            // enum value appears twice, ToDictionary throws.
            capabilities = Enum.GetValues(typeof(RemCapability)).Cast<RemCapability>()
                .ToDictionary(capability => capability, all => RemCapabilityValue.Unknown);
            Capabilities = capabilities.Select(pair => new RemSystemCapability(pair.Key, pair.Value)).ToArray();
        }

        /// <summary>
        /// Activate module based on RemLaunchConfiguration.
        /// </summary>
        public void ActivateModule()
        {
            tempConnectionStatus = RemConnectionStatus.REM_INACTIVE;

            if (RemLaunchConfiguration == null)
            {
                // Unlike RemLaunchSession, a missing configuration is not an error here. The
                // session simply stays inactive.
                return;
            }

            // The timer is reused across activations until DeactivateModule disposes it. Restart
            // restarts the 30000 ms countdown from zero.
            if (this.moduleActivationTimer == null)
            {
                this.moduleActivationTimer = this.timerProvider.CreateCountdownTimer(ModuleInitializationTimeout, OnModuleInitializationTimeout);
            }

            this.moduleActivationTimer?.Restart();

            // This call does not wait. Success is confirmed later by a REM_CONNECTED event, or
            // failure by OnModuleInitializationTimeout firing on the timer.
            switch (ModuleController!.Activate(RemLaunchConfiguration))
            {
                case ModuleActivationStatus.MODULE_ALREADY_RUNNING:
                    this.Log().Error(
                        $"{nameof(RemSession)}.{nameof(ActivateModule)}: Module is already running. Deactivating module.");
                    DeactivateIfConnectionLostOrAlreadyRunning(RemConnectionStatus.REM_LOST_CONNECTION);
                    break;

                case ModuleActivationStatus.MODULE_ERRORED:
                    this.Log().Error($"{nameof(RemSession)}.{nameof(ActivateModule)}: ErrorOccurred. Deactivating module.");
                    DeactivateIfConnectionLostOrAlreadyRunning(RemConnectionStatus.REM_FAILED);
                    break;
            }
        }

        /// <summary>
        /// Deactivates the module and frees up resources.
        /// </summary>
        public void DeactivateModule()
        {
            this.moduleActivationTimer?.Stop();
            this.moduleActivationTimer?.Dispose();
            this.moduleActivationTimer = null;

            if (ModuleController == null)
            {
                this.Log().Error($"{nameof(RemSession)}.{nameof(DeactivateModule)}: Deactivation aborted. ModuleController is not defined.");
                return;
            }

            ModuleController.Deactivate(RemLaunchConfiguration!.RemModuleId);
            ModuleController.Dispose();
            RemService = null;
        }

        /// <summary>
        /// Notifies the status of the REM Probe Guide.
        /// </summary>
        public void RemActivityStatusChanged(RemActivityState remActivityState)
        {
            RemSystemCallback?.RemActivityStatusChanged(SessionId!, remActivityState);
        }

        /// <summary>
        /// Notifies the status of the REM connection and Module.
        /// </summary>
        /// <remarks>
        /// There are five possible types of events:
        /// REM_CONNECTING - if Status == REM_CONNECTING, this is the first event when connection process starts.
        /// REM_CONNECTED - if Status == REM_CONNECTED after a ‘REM_CONNECTING’ event. This event is fired if REM
        ///                 successfully connects to the IMC2, is in Main Menu State and Module is active.
        /// REM_INACTIVE - Other value as ‘REM_CONNECTED’. Module deactivation. If this is the first event after
        ///                ‘REM_CONNECTING’ event, the deactivation is regular since the module is not active.
        /// REM_FAILED   - if Status == REM_INACTIVE and it is event after ‘REM_CONNECTED’ event. If the module is
        ///                still active at that point, something has gone wrong.
        /// REM_LOST_CONNECTION - if MeasStatus == REM_LOST_CONNECTION, Module deactivation.
        /// </remarks>
        /// <param name="remSystemState">IMC REM system status.</param>
        public void RemSystemStatusChanged(RemSystemState remSystemState)
        {
            RemSystemState = remSystemState;

            switch (RemSystemState.RemConnectionStatus)
            {
                case RemConnectionStatus.REM_CONNECTED:
                    this.Log().Debug(
                        $"{nameof(RemSession)}.{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemConnectionStatus.REM_CONNECTED}. Module is active.");

                    IsModuleActive = true;
                    OnRemConnected();
                    break;

                case RemConnectionStatus.REM_INACTIVE:
                    this.Log().Debug(
                        $"{nameof(RemSession)}.{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemConnectionStatus.REM_INACTIVE}. Deactivating module.");

                    // DeactivateModule also stops and disposes the activation timer, so no timeout
                    // fires after a regular deactivation.
                    DeactivateModule();
                    IsModuleActive = false;
                    break;

                case RemConnectionStatus.REM_FAILED:
                    this.Log().Error(
                        $"{nameof(RemSession)}.{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemConnectionStatus.REM_FAILED}. Deactivating.");

                    DeactivateIfConnectionLostOrAlreadyRunning(RemConnectionStatus.REM_FAILED);
                    IsModuleActive = false;
                    // The failure path has already reported REM_FAILED to the callback, so
                    // returning here avoids a second report.
                    return;

                case RemConnectionStatus.REM_LOST_CONNECTION:
                case RemConnectionStatus.Lost:
                    this.Log().Error(
                        $"{nameof(RemSession)}.{nameof(RemSystemStatusChanged)}: Current RemConnectionStatus: {RemConnectionStatus.REM_LOST_CONNECTION}. Deactivating.");

                    DeactivateIfConnectionLostOrAlreadyRunning(RemConnectionStatus.REM_LOST_CONNECTION);
                    IsModuleActive = false;
                    return;
            }

            // just log status not triggered to callback receiver
            if (this.tempConnectionStatus == RemConnectionStatus.REM_FAILED || this.tempConnectionStatus == RemConnectionStatus.REM_LOST_CONNECTION)
            {
                this.Log().Error($"{nameof(RemSession)}.{nameof(RemSystemStatusChanged)}: Disconnected not triggered. Current RemConnectionStatus: {this.tempConnectionStatus}");
                // After a failure, status events are dropped until the next ActivateModule, so the
                // receiver does not see states that follow the reported failure.
                return;
            }

            RemSystemCallback?.RemSystemStatusChanged(SessionId!, RemSystemState);
        }

        /// <summary>
        /// Notifies that an error occurred.
        /// </summary>
        public void ErrorOccurred(RemErrorDescriptor remErrorDescriptor)
        {
            this.Log().Error($"{nameof(RemSession)}.ErrorOccured: Error info: (Category: {remErrorDescriptor.Category}, Message: {remErrorDescriptor.Message})");

            RemSystemCallback?.ErrorOccurred(SessionId!, new RemErrorDescriptor
            {
                Category = remErrorDescriptor.Category,
                Message = remErrorDescriptor.Message
            });
        }

        /// <summary>
        /// Runs on the timer callback. If REM_CONNECTED has already set IsModuleActive, the timeout
        /// is a late tick and is ignored.
        /// </summary>
        private void OnModuleInitializationTimeout()
        {
            if (IsModuleActive)
            {
                return;
            }

            this.Log().Error($"{nameof(RemSession)}: Initialization Timeout. Deactivating module.");
            DeactivateIfConnectionLostOrAlreadyRunning(RemConnectionStatus.REM_FAILED);
        }

        private void OnRemConnected()
        {
            // Stopping first keeps capability setup from racing the initialization timeout.
            this.moduleActivationTimer?.Stop();

            // A null list of measurement types counts as unsupported, so CalibrationSpeechMd is
            // reported as Disabled.
            var availableMeasurements = RemService!.GetCMeasTypes();
            RemCapabilityStatusChanged(RemCapability.CalibrationSpeechMd,
                availableMeasurements != null && availableMeasurements.Contains(RemMeasurementType.CALIBRATE_SPEECH_MD)
                    ? RemCapabilityValue.Enabled
                    : RemCapabilityValue.Disabled);

            // CalibrationTube is always reported as Disabled on connect, whatever the service
            // offers.
            RemCapabilityStatusChanged(RemCapability.CalibrationTube, RemCapabilityValue.Disabled);
            RemService.SetMaxSoundlevel(RemLaunchConfiguration!.Sides, RemLaunchConfiguration.MaxSoundLevel);
            InitializeSupportedCustomCommands();
        }

        private void InitializeSupportedCustomCommands()
        {
            var supportedCommands = RemService!.Discovery();
            // Probe guide support is detected only by the presence of the "PrepareProbeGuide"
            // command in the discovery list.
            RemCapabilityStatusChanged(RemCapability.ProbeGuide, supportedCommands.Contains("PrepareProbeGuide")
                ? RemCapabilityValue.Enabled
                : RemCapabilityValue.Disabled);
        }

        /// <summary>
        /// Shared failure path. It stops the timer, records the status that suppresses later
        /// events, disconnects and deactivates, then always reports the status even if those steps
        /// throw.
        /// </summary>
        private void DeactivateIfConnectionLostOrAlreadyRunning(RemConnectionStatus remConnectionStatus)
        {
            try
            {
                this.moduleActivationTimer?.Stop();
                tempConnectionStatus = remConnectionStatus;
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
            // if the capability is not defined, the dictionary auto adds it here
            capabilities[capability] = value;
            // The array is replaced rather than changed in place, so a caller that holds an
            // earlier snapshot never sees it change.
            Capabilities = capabilities.Select(pair => new RemSystemCapability(pair.Key, pair.Value)).ToArray();
            RemSystemCallback?.RemSystemCapabilityStatusChanged(SessionId!, capability, value);
        }

        public void PrescriptionDataRequested()
        {
            // Plain sessions do not take prescription, target or store-data requests. Calling any
            // of these members throws.
            throw new NotSupportedException($"{nameof(PrescriptionDataRequested)}: is not supported.");
        }

        public void TargetRequested(RequestTargetInfo requestTargetInfo)
        {
            throw new NotSupportedException($"{nameof(TargetRequested)}: is not supported.");
        }

        public void StoreDataCompleted(bool isSuccess)
        {
            throw new NotSupportedException($"{nameof(StoreDataCompleted)}: is not supported.");
        }

        public void ProbeGuideClosed()
        {
            RemSystemCallback?.ProbeGuideClosed(SessionId!);
        }

        public void ProbeGuideStaleData()
        {
            RemSystemCallback?.ProbeGuideStaleData(SessionId!);
        }

        public void ProbeGuideStatus(ProbeGuideStatus status, Phoenix.StrictSide? side)
        {
            // The callback expects the side before the status, the reverse of this method's
            // parameter order.
            RemSystemCallback?.ProbeGuideStatus(SessionId!, side, status);
        }

        public void ProbeGuideValue(double distance, bool isPlacementCorrect)
        {
            RemSystemCallback?.ProbeGuideValue(SessionId!, distance, isPlacementCorrect);
        }
    }
}
