/*
 * Turns application, navigation, device and preference events into usage-logging events and
 * controls the lifetime of the usage-logging service. Initialize subscribes to just three events.
 * The remaining handlers are subscribed in OnUserFlowReady, and only once the user flow is ready
 * and the office service session is established; logging starts there if the preference allows it.
 * Most events pass through TrackEvent, which builds nothing while logging is disabled. Handlers
 * share the current organizer step, task group and tool, the per-side map of BLE bonded devices,
 * and the correlation id that is mirrored into the usage-logging service. A logical session starts
 * when navigation leaves the client step and ends on application shutdown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging;
using Galmeria.Phoenix.UsageLogging;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
// using Galmeria.Phoenix.BusinessLogic.Office.Error; (no part holds this namespace)
using Microsoft.Extensions.Logging;
using PreferenceChangedEvent = Galmeria.Phoenix.CommonUI.Preferences.PreferenceChangedEvent;
using DetectionCompletedEvent = Galmeria.Phoenix.Application.BusinessTierFacade.DetectionCompletedEvent;
using SmartSpeakerModuleChangedEvent = Galmeria.Phoenix.Application.BusinessTierFacade.SmartSpeakerModuleChangedEvent;
using DeviceType = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.DeviceType;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
    using InstrumentStatus = Galmeria.Phoenix.UsageLogging.InstrumentStatus; // the usage-logging status, not the namespace ...Support.InstrumentStatus

    /// <summary>
    /// Abstract module that subclasses complete by supplying the preference paths, the client step
    /// name and the rule for which navigation steps are logged.
    /// </summary>
    public abstract class UsageLoggingModuleBase : Module, IKnowCorrelationId
    {
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
        private readonly Lazy<IConnectivityDeviceManager> deviceManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IUsageLoggingEventsFactory> eventsFactory;
        private readonly Lazy<IApplicationUsageLogging> usageLogging;
        private readonly Lazy<IAppConfiguration> appConfiguration;
        private readonly Lazy<IGlobalizationSupport> globalizationSupport;
        private readonly Lazy<ISessionManager> sessionManager;
        /// <summary>
        /// Each of these loggers gets the events factory and the service right after the service is
        /// initialized in StartUsageLogging, so it can log its own start-up events.
        /// </summary>
        private readonly Lazy<ILogEventsOnUsageLoggingReady[]> startEventLoggers;
        /// <summary>
        /// Providers whose whitelisted event names and versions are merged by GetKnownEventList
        /// into the analytics configuration.
        /// </summary>
        private readonly Lazy<IEnumerable<IListKnownGodzillaEvents>> listKnownGodzillaEvents;
        /// <summary>
        /// Optional and may be null, so StartSession reaches it through a null-conditional call.
        /// </summary>
        private readonly Lazy<ILogging<UsageLoggingModuleBase>> logging;

        private const string ApplicationName = "Phoenix";
        private const string ApplicationPlatform = "Windows";
        /// <summary>
        /// Fallback for the maximum total size of usage files, used when the app setting is missing
        /// or cannot be converted to an int.
        /// </summary>
        private const int MaxTotalFileSizeInMiB = 100;

        /// <summary>
        /// Boolean preference that switches usage logging on and off; it is read at start-up and
        /// watched in OnPreferenceChanged.
        /// </summary>
        protected abstract PreferencePath UsageLoggingPath { get; }
        /// <summary>
        /// Organizer step that counts as outside a logical session: navigating into it logs
        /// nothing, and leaving it starts a new session.
        /// </summary>
        protected abstract string ClientStep { get; }
        protected abstract PreferencePath UserIdPreferencePath { get; }
        protected abstract PreferencePath InstallationIdPreferencePath { get; }
        /// <summary>
        /// Lets a subclass decide whether a navigation change produces a step-changed event and
        /// which step name that event carries.
        /// </summary>
        protected abstract bool ShouldLogStepChangedEvent(NavigationChangedEvent e, out string stepName);
        
        protected Lazy<IFittingSupport> FittingSupport { get; }
        /// <summary>
        /// Set only by OnNavigationChanged, so it stays null until the first navigation event
        /// arrives.
        /// </summary>
        protected string CurrentOrganizerStep { get; private set; }
        protected string CurrentTaskGroup { get; private set; }
        protected string CurrentTool { get; set; }
        protected Guid? CorrelationId { get; set; }
        /// <summary>
        /// Maps each BLE device type to per-side flags. It is replaced as a whole by
        /// OnBondingListChanged and OnFittingContextChanged, changed in place per side on
        /// disconnection, and sent with the session-ended event.
        /// </summary>
        protected IReadOnlyDictionary<DeviceType, ObservableSideable<bool>> BleConnectivityDevices = new Dictionary<DeviceType, ObservableSideable<bool>>();

        protected UsageLoggingModuleBase(IModuleSupport moduleSupport, 
            Lazy<IFittingSupport> fittingSupport, 
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IConnectivityDeviceManager> deviceManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUsageLoggingEventsFactory> eventsFactory, 
            Lazy<IApplicationUsageLogging> usageLogging,
            Lazy<IAppConfiguration> appConfiguration,
            Lazy<IGlobalizationSupport> globalizationSupport,
            Lazy<ISessionManager> sessionManager,
            Lazy<ILogEventsOnUsageLoggingReady[]> startEventLoggers,
            Lazy<IEnumerable<IListKnownGodzillaEvents>> listKnownGodzillaEvents,
            Lazy<ILogging<UsageLoggingModuleBase>> logging = null) : base(moduleSupport)
        {
            FittingSupport = fittingSupport;
            this.phoenixVersion = phoenixVersion;
            this.preferenceManager = preferenceManager;
            this.knowConnectedSides = knowConnectedSides;
            this.deviceManager = deviceManager;
            this.trimmerManager = trimmerManager;
            this.eventsFactory = eventsFactory;
            this.usageLogging = usageLogging;
            this.appConfiguration = appConfiguration;
            this.globalizationSupport = globalizationSupport;
            this.sessionManager = sessionManager;
            this.startEventLoggers = startEventLoggers;
            this.listKnownGodzillaEvents = listKnownGodzillaEvents;
            this.logging = logging;
        }
        
        /// <summary>
        /// Shutdown and session-closed handlers run on the thread pool, while user-flow-ready runs
        /// on the main thread because it adds further subscriptions.
        /// </summary>
        public override void Initialize()
        {
            SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady, EventThread.MainThread);
            SubscribeToEvent<ApplicationShutdownEvent>(OnAppShutdown, EventThread.ThreadPool);
            SubscribeToEvent<SessionClosedEvent>(OnSessionClosed, EventThread.ThreadPool);
        }
        
        private void OnAppShutdown(ApplicationShutdownEvent appShutdownEvent)
        {
            // Outside a logical session the shutdown does nothing. Inside one, the end-session
            // details are published first and then the session-ended event is logged.
            if (usageLogging.Value.IsInSession)
            {
                sessionManager.Value.PublishEndSessionDetailsEvent(FittingSupport.Value.SessionId
                                                                   , SessionSavingRequestTargets.None);
                LogSessionEnded();
            }
        }
        
        /// <summary>
        /// No-op hook, called by OnNavigationChanged after the tool-changed event for each logged
        /// navigation.
        /// </summary>
        public virtual void LogFeedbackIndicatorState(string organizerStep, string task)
        {
        }
        
        /// <summary>
        /// The ended event is tracked before EndLogicalSession so that it still belongs to the
        /// session it closes. EndLogicalSession is called even when logging is disabled and
        /// TrackEvent drops the event.
        /// </summary>
        public void LogSessionEnded()
        {
            TrackEvent(() => eventsFactory.Value.CreateSessionEndedEvent(BleConnectivityDevices, knowConnectedSides.Value.ConnectedSides));
            usageLogging.Value.EndLogicalSession();
        }

        public void LogHelpData(string fileName, string section)
        {
            TrackEvent(() => eventsFactory.Value.CreateHelpDataShownEvent(fileName, section));
        }

        public void LogExternalTool(string toolName)
        {
            TrackEvent(() => eventsFactory.Value.CreateExternalToolLaunchedEvent(toolName));
        }

        public void LeaveFeedbackManagerTool(StrictSide[] sides)
        {
            TrackEvent(() => eventsFactory.Value.CreateLeaveFeedbackManagerToolEvent(sides, knowConnectedSides.Value.ConnectedSides));
        }

        public void FeedbackMeasurementCleared(StrictSide[] sides, string eventScope)
        {
            TrackEvent(() => eventsFactory.Value.CreateFeedbackManagerMeasurementClearedEvent(sides, eventScope, knowConnectedSides.Value.ConnectedSides));
        }

        public void FeedbackMeasurementLimitAccepted(StrictSide[] sides, string eventScope)
        {
            TrackEvent(() => eventsFactory.Value.CreateFeedbackMeasurementLimitAcceptedEvent(sides, eventScope, knowConnectedSides.Value.ConnectedSides));
        }

        public void RealEarDataChanged(string leftInput, string rightInput, string source)
        {
            TrackEvent(() => eventsFactory.Value.CreateRealEarDataChangedEvent(leftInput, rightInput, source));
        }

        public void BcInclusionChanged(bool bcInclusionValue, BcInclusionSource source)
        {
            // The enum source is sent as its member name.
            TrackEvent(() => eventsFactory.Value.CreateBcInclusionChangedEvent(bcInclusionValue, source.ToString()));
        }

        public void LaunchInfoSheet(string logicalName, string fileName)
        {
            TrackEvent(() => eventsFactory.Value.CreateLaunchInfoSheetEvent(logicalName, fileName));
        }

        /// <summary>
        /// The normal and forced openings differ only in the dialog name passed; both pass null as
        /// the second argument.
        /// </summary>
        public void LogDemoFlexWizardOpened()
        {
            TrackEvent(() => eventsFactory.Value.CreateDialogOpenedEvent("DemoFlexWizardViewModelBase", null));
        }

        public void LogDemoFlexWizardForceOpened()
        {
            TrackEvent(() => eventsFactory.Value.CreateDialogOpenedEvent("DemoFlexWizardViewModelBase_Forced", null));
        }

        public void LogHiDisconnect(StrictSide[] sides, DisconnectionReason reason)
        {
            TrackEvent(() => eventsFactory.Value.CreateHiDisconnectedEvent(sides, reason));
        }

        public void LogHiConnectedSidesChanged(InstrumentStatus leftInstrumentStatus, InstrumentStatus rightInstrumentStatus)
        {
            TrackEvent(() => eventsFactory.Value.CreateHiConnectedSidesChangedEvent(leftInstrumentStatus, rightInstrumentStatus));
        }

        public void LogDemoFlexPricePointMismatchDetected(InstrumentKey leftSelectInstrument, InstrumentKey rightSelectInstrument)
        {
            TrackEvent(() => eventsFactory.Value.CreateDemoFlexPricePointMismatchDetectedEvent(leftSelectInstrument, rightSelectInstrument));
        }
        
        public void LogDemoFlexIsInstrumentInFirmwareUpdateProcessDetected()
        {
            TrackEvent(() => eventsFactory.Value.CreateDemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent());
        }

        public void LogDemoFlexFirmwarePackageProgrammingFailedEvent(UpgradeError upgradeError)
        {
            TrackEvent(() => eventsFactory.Value.CreateDemoFlexFirmwarePackageProgrammingFailedEvent(upgradeError));
        }

        public void LogCommandSelectFamilyInvoked(string family, string previousFamily, Galmeria.Phoenix.UsageLogging.HearingInstrumentStatus leftInstrumentStatus, Galmeria.Phoenix.UsageLogging.HearingInstrumentStatus rightInstrumentStatus)
        {
            TrackEvent(() => eventsFactory.Value.CreateSelectFamilyCommandInvokedEvent(family, previousFamily, leftInstrumentStatus, rightInstrumentStatus));
        }

        /// <summary>
        /// Screen metrics are forwarded unchanged as tuples to the work-area event.
        /// </summary>
        public void LogWorkArea(
            (int width, int height) displayHwResolution, 
            double displayScale, 
            (int width, int height) fswSize, 
            bool isFswMaximized
            )
        {
            TrackEvent(() => eventsFactory.Value.CreateWorkAreaEvent(displayHwResolution, displayScale, fswSize, isFswMaximized));
        }

        private void OnUserFlowReady(UserFlowReadyEvent e)
        {
            // The performance sensor spans the whole handler, including the subscriptions and a
            // possible start of logging.
            using (this.Logger()
                       .CreatePerformanceSensor("EventHandler", "UserFlowReadyEvent+UsageLoggingModuleBase"))
            {
                // If the flow is not ready or the office connection is not in
                // ServiceSessionEstablished, no further handlers are subscribed and logging does
                // not start from this event.
                if (e.IsReady && FittingSupport.Value.Connection.ConnectionStatus ==
                    OfficeConnectionStatus.ServiceSessionEstablished)
                {
                    // These subscriptions pass no EventThread argument, unlike those in
                    // Initialize.
                    SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged);
                    SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
                    SubscribeToEvent<ApplicationStatusChangedEvent>(OnApplicationStatusChanged);
                    SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
                    SubscribeToEvent<TinnitusMuteStatusChangedEvent>(OnTinnitusMuteButtonStatusChanged);
                    SubscribeToEvent<DetectionCompletedEvent>(OnDetectionCompleted);
                    SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
                    SubscribeToEvent<FittingContextChangedEvent>(OnFittingContextChanged);
                    SubscribeToEvent<BondingListChangedEvent>(OnBondingListChanged);
                    SubscribeToEvent<RemoteAssistanceLogOnRequestCompletedEvent>(OnRemoteAssistanceLogOnRequestCompleted);
                    SubscribeToEvent<SmartSpeakerModuleChangedEvent>(OnSmartSpeakerModuleChangedEvent);

                    // When the preference is off, logging can still be started later by
                    // OnPreferenceChanged once the user turns it on.
                    if (preferenceManager.Value.GetPreference<bool>(UsageLoggingPath))
                    {
                        StartUsageLogging();
                    }
                }
            }
        }

        /// <summary>
        /// Example with ClientStep "Client": moving from "Client" to "Fitting" starts a session
        /// because the stored step equals ClientStep. Then the subclass may log a step event, the
        /// tool change and feedback hook follow, and "Fitting" is stored. Moving back to "Client"
        /// logs nothing but stores "Client", so the next move out starts a new session.
        /// </summary>
        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            if (e.OrganizerStep != null && e.OrganizerStep != ClientStep)
            {
                if (string.IsNullOrEmpty(CurrentOrganizerStep) || CurrentOrganizerStep == ClientStep)
                {
                    // StartSession is not gated on the logging flag, so the logical session opens
                    // even while logging is disabled.
                    StartSession();
                }

                if (ShouldLogStepChangedEvent(e, out var stepName))
                {
                    TrackEvent(() => eventsFactory.Value.CreateStepChangedEvent(stepName));
                }

                TrackEvent(() => eventsFactory.Value.CreateToolChangedEvent(e.Task));
                LogFeedbackIndicatorState(e.OrganizerStep, e.Task);
            }

            // Stored for every event, including null or client-step ones, so the session checks
            // above and in StartUsageLogging see the latest position.
            CurrentOrganizerStep = e.OrganizerStep;
            CurrentTaskGroup = e.TaskGroup;
            CurrentTool = e.Task;
        }

        private void OnPreferenceChanged(PreferenceChangedEvent @event)
        {
            // This first track only records the change if logging was already enabled before the
            // change.
            TrackEvent(() => eventsFactory.Value.CreatePreferenceChangedEvent(@event));
            
            if (@event.Path.Equals(UsageLoggingPath))
            {
                var value = preferenceManager.Value.GetPreference<bool>(UsageLoggingPath);
                // No change in the enabled state, so there is nothing to start or stop.
                if (usageLogging.Value.IsLoggingEnabled == value) return;

                if (value)
                {
                    // Reaching here means logging was off, so the track at the top dropped the
                    // event. Each branch therefore tracks it again once logging is on.
                    if (!usageLogging.Value.IsInitialized)
                    {
                        // StartUsageLogging may itself start a session, so this branch returns
                        // instead of falling through to the session check below.
                        StartUsageLogging();
                        TrackEvent(() => eventsFactory.Value.CreatePreferenceChangedEvent(@event));
                        return;
                    }

                    // Already initialized: only the flag is restored, and a session is opened if
                    // the user is already in a step other than the client step.
                    usageLogging.Value.IsLoggingEnabled = true;
                    TrackEvent(() => eventsFactory.Value.CreatePreferenceChangedEvent(@event));

                    if (!string.IsNullOrEmpty(CurrentOrganizerStep) && CurrentOrganizerStep != ClientStep)
                    {
                        StartSession();
                    }
                }
                else
                {
                    // Turning logging off first tracks a session-invalid event and then clears the
                    // flag.
                    DisableUsageLogging();
                }
            }
        }

        private void OnApplicationStatusChanged(ApplicationStatusChangedEvent e)
        {
            switch (e.Status)
            {
                case ApplicationStatus.Error:
                    // Errors are reported straight to the service, without the enabled check that
                    // TrackEvent applies.
                    usageLogging.Value.TrackException(e.Exception);
                    break;

                case ApplicationStatus.Closed:
                    // Closing uninitializes the service; later TrackEvent calls still depend on
                    // the service's own enabled flag.
                    StopUsageLogging();
                    break;
            }
        }

        /// <summary>
        /// Checks the enabled flag itself instead of using TrackEvent. It picks the first changed
        /// path whose group part is "Tinnitus" and name part is "NoiseType"; a null path list
        /// yields null and nothing is logged. The current values for that single path are read, and
        /// one sound-played event is tracked per returned trimmer.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            if (!usageLogging.Value.IsLoggingEnabled) return;
            var tinnitusNoiseTypeTrimmer = eventData.TrimmerPath?.FirstOrDefault(
                path => TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerGroup) == "Tinnitus" && TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName) == "NoiseType");

            if (tinnitusNoiseTypeTrimmer != null)
            {
                var trimmers = trimmerManager.Value.GetTrimmers(eventData.FittingSessionId, new[] { tinnitusNoiseTypeTrimmer });
                foreach(var trimmer in trimmers)
                {
                    var e = eventsFactory.Value.CreateTinnitusSoundPlayedEvent(trimmer);
                    usageLogging.Value.TrackEvent(e);
                }
            }
        }

        private void OnTinnitusMuteButtonStatusChanged(TinnitusMuteStatusChangedEvent changedEvent)
        {
            // Same direct pattern as OnTrimmerChanged: checks the flag, builds the mute event and
            // tracks it.
            if (!usageLogging.Value.IsLoggingEnabled) return;
            bool muted = changedEvent.Muted;
            var e = eventsFactory.Value.CreateTinnitusMuteEvent(muted);
            usageLogging.Value.TrackEvent(e);
        }

        private void OnDetectionCompleted(DetectionCompletedEvent e)
        {
            // Records the tool that was active when detection finished, as last stored by
            // OnNavigationChanged.
            TrackEvent(() => eventsFactory.Value.CreateDetectionCompletedEvent(CurrentTool));
        }
        
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Both results are taken from the event before the map is changed, so one event can
            // both clear sides and trigger a new bonded-device request.
            var isConnectionGained = e.GainedConnection();
            var disconnectedSides = e.NewlyDisconnectedSides();

            // Only device types already present in the map are touched; a newly disconnected side
            // is set to false for each of them.
            foreach (var deviceType in BleConnectivityDevices.Keys)
            {
                foreach (var side in disconnectedSides)
                {
                    BleConnectivityDevices[deviceType][side] = false;
                }
            }

            // On new connection to a device , we need to make sure that only bonded devices are displayed in the usage logging
            if (isConnectionGained)
            {
                // The answer comes back as a BondingListChangedEvent, which rebuilds the map
                // through OnBondingListChanged.
                deviceManager.Value.RequestListOfBleBondedDevices(FittingSupport.Value.SessionId);
            }
        }

        private void OnFittingContextChanged(FittingContextChangedEvent _)
        {
            // We have to reset the status of the BLE connectivity devices on new Hi session
            BleConnectivityDevices = new Dictionary<DeviceType, ObservableSideable<bool>>();
        }

        private void OnBondingListChanged(BondingListChangedEvent e)
        {
            // Bonding lists for other fitting sessions are ignored.
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }
            
            Dictionary<DeviceType, ObservableSideable<bool>> connectivityDevices = new Dictionary<DeviceType, ObservableSideable<bool>>();
            // Each entry creates a new side map for its device type. If the list holds the same
            // type twice, the later entry replaces the earlier one: left then right for one type
            // leaves only right set to true.
            foreach (var device in e.BondingList)
            {
                connectivityDevices[device.DeviceType] = new ObservableSideable<bool>();

                foreach (var side in device.Sides)
                {
                    connectivityDevices[device.DeviceType][side] = true;
                }
            }
            // The new map is assigned only after it has been filled completely.
            BleConnectivityDevices = connectivityDevices;
        }

        private void OnRemoteAssistanceLogOnRequestCompleted(RemoteAssistanceLogOnRequestCompletedEvent e)
        {
            // The region is applied only when the log-on succeeded, returned a non-empty region
            // and logging is enabled; any other case leaves the default region unchanged.
            if (!e.Result.IsSuccessful)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.Result.Region))
            {
                return;
            }

            if (!usageLogging.Value.IsLoggingEnabled)
            {
                return;
            }
            
            usageLogging.Value.SetDefaultRegion(e.Result.Region);
        }

        private void OnSessionClosed(SessionClosedEvent e)
        {
            // Only the close of the current fitting session clears the correlation id.
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }
            // default here is a null Guid?, so this picks the private overload and clears the id
            // in both the property and the service.
            SetCorrelationId(default);
        }

        private void OnSmartSpeakerModuleChangedEvent(SmartSpeakerModuleChangedEvent e)
        {
            TrackEvent(() => eventsFactory.Value.CreateSmartSpeakerModuleChangedEvent(e.Side));
        }

        private void StartUsageLogging()
        {
            var version = phoenixVersion.Value.Version;
            var brand = appConfiguration.Value.BrandName;
            var audience = appConfiguration.Value.Customer;
            
            // Only this brand and customer pair gets a combined audience. For example,
            // "BelmerexMedical" and "VA" give "BelmerexMedical-VA".
            if (brand == "BelmerexMedical" && audience == "VA")
            {
                // Any other brand and customer pair keeps the customer name alone as the audience.
                audience = brand + "-" + audience;
            }
            
            var market = appConfiguration.Value.MarketName;

            // The user id and installation id are created and stored as preferences on first use,
            // so later runs reuse them.
            var userId = GetUserId();
            var installationId = GetAnonymousInstallationId();

            var evt = eventsFactory.Value.CreateInitializedEvent(userId);
            // The personal installation id is always Guid.Empty, compression is on, and the size
            // limit comes from the app setting, falling back to 100 MiB.
            var config = new AnalyticsConfiguration(installationId,
                GetPersonalInstallationId(),
                ApplicationName, 
                version, 
                ApplicationPlatform, 
                audience, 
                market, 
                SetUsageLoggingFilesDirectory(), 
                GetAppConfigValue("Galmeria.DataDriven.Analytics.Config.MaxTotalFileSizeInMiB", MaxTotalFileSizeInMiB), 
                enableCompression: true, 
                GetKnownEventList());
            
            var systemRegion = globalizationSupport.Value.GetSystemRegion();
            // The initialized event carrying the user id goes into Initialize, not through
            // TrackEvent.
            usageLogging.Value.Initialize(config, systemRegion, evt);
            // Start-event loggers run only after Initialize, since they track through the service
            // directly.
            foreach (var eventLogger in startEventLoggers.Value)
            {
                eventLogger.LogEvents(eventsFactory.Value, usageLogging.Value);
            }

            // If logging starts while the user is already past the client step, a session is
            // opened at once instead of waiting for the next navigation.
            if (!string.IsNullOrEmpty(CurrentOrganizerStep) && CurrentOrganizerStep != ClientStep)
            {
                StartSession();
            }
        }

        /// <summary>
        /// Concatenates every provider's whitelisted events in provider order and keeps duplicates.
        /// The sorted lists are only written to the debug log; the returned list is not sorted.
        /// </summary>
        private List<(string, Version)> GetKnownEventList()
        {
            var eventList = new List<(string, Version)>();
            foreach (var listKnownGodzillaEvents in listKnownGodzillaEvents.Value)
            {
                foreach (var godzillaEvent in listKnownGodzillaEvents.GetWhitelistedEvents())
                {
                    eventList.Add(godzillaEvent);
                }
            }
            
            var logger = this.Logger();
            if (logger.IsDebugEnabled)
            {
                var providerNames = listKnownGodzillaEvents.Value.Select(s => s.GetType().FullName).ToList();
                providerNames.Sort();
                foreach (var name in providerNames)
                {
                    logger.Debug($"Godzilla event list provider: {name}");
                }
                
                var eventListOrdered = eventList.OrderBy(r => r.Item1).ToList();
                foreach (var item in eventListOrdered)
                {
                    logger.Debug($"Registered Godzilla event: {item.Item1}: {item.Item2}");
                }
            }

            return eventList;
        }

        private string SetUsageLoggingFilesDirectory()
        {
            // Missing or unreadable settings fall back to null through GetAppConfigValue; an empty
            // value is treated the same way below.
            var commonDirectory = GetAppConfigValue<string>("CommonApplicationData", null);
            const string defaultPath = "UsageLoggingDebug";

            // With "CommonApplicationData" set, files go to its "Usage" subfolder; otherwise they
            // go to the relative folder "UsageLoggingDebug".
            return (string.IsNullOrEmpty(commonDirectory)) ? defaultPath : System.IO.Path.Combine(commonDirectory, "Usage");
        }

        private void StopUsageLogging()
        {
            usageLogging.Value.Uninitialize();
        }

        private void DisableUsageLogging()
        {
            // The invalid-session event must be tracked before the flag is cleared, because
            // TrackEvent drops everything once logging is disabled.
            TrackEvent(() => eventsFactory.Value.CreateSessionInvalidEvent());
            usageLogging.Value.IsLoggingEnabled = false;
        }

        /// <summary>
        /// The first call creates a new GUID and stores it as a preference, so later calls return
        /// the same id. A stored value that is not a GUID makes Guid.Parse throw a FormatException.
        /// </summary>
        private Guid GetUserId()
        {
            var guid = preferenceManager.Value.GetPreference<string>(UserIdPreferencePath);

            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString();
                preferenceManager.Value.SetPreference(UserIdPreferencePath, guid);
            }

            return Guid.Parse(guid);
        }

        /// <summary>
        /// Same create-once-and-persist rule as GetUserId, but kept under a separate preference
        /// path.
        /// </summary>
        private Guid GetAnonymousInstallationId()
        {
            var guid = preferenceManager.Value.GetPreference<string>(InstallationIdPreferencePath);

            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString();
                preferenceManager.Value.SetPreference(InstallationIdPreferencePath, guid);
            }

            return Guid.Parse(guid);
        }

        private Guid GetPersonalInstallationId() =>
            Guid.Empty;

        private void StartSession()
        {
            // Goes straight to the service instead of TrackEvent, so the session-started event is
            // not subject to the enabled check here.
            usageLogging.Value.StartLogicalSession();
            var userId = GetUserId();
            usageLogging.Value.TrackEvent(eventsFactory.Value.CreateSessionStartedEvent(userId));
            var installationId = GetAnonymousInstallationId();
            logging?.Value.LogDebug($"StartSession. UserId={userId};InstallationId={installationId}");
        }

        /// <summary>
        /// The factory is invoked only while logging is enabled, so the event and any values it
        /// reads are not built otherwise. A factory that returns null produces no tracked event.
        /// </summary>
        protected void TrackEvent(Func<UsageLoggingEventBase> eventFactory)
        {
            if (!usageLogging.Value.IsLoggingEnabled)
                return;

            var evt = eventFactory();

            if (evt == null)
                return;

            usageLogging.Value.TrackEvent(evt);
        }

        /// <summary>
        /// Any failure while reading or converting the setting returns defaultValue. For example,
        /// "abc" for an int setting makes the converter throw, so the caller gets 100.
        /// </summary>
        private T GetAppConfigValue<T>(string key, T defaultValue = default)
        {
            try
            {
                var appConfig = ConfigurationManager.AppSettings[key];
                return (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(appConfig);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private void TrackCorrelationIdCreatedEvent(Guid newCorrelationId, string leftHiCorrelationId, string rightHiCorrelationId)
        {
            // This runs before the property is updated, so CorrelationId here is the previous id.
            // A null previous id becomes an empty string through Nullable ToString.
            TrackEvent(() => eventsFactory.Value.CreateNewHiCorrelationIdCreatedEvent(newCorrelationId.ToString(), CorrelationId.ToString(), leftHiCorrelationId, rightHiCorrelationId));
        }

        public Guid? GetCorrelationId(string fittingSessionId)
        {
            // Other fitting sessions get null rather than this session's id.
            if (fittingSessionId != FittingSupport.Value.SessionId)
            {
                return null;
            }
            return CorrelationId;
        }

        /// <remarks>
        /// It is assumed that SetCorrelationId is called only for the same session for a given instance of this class
        /// The idea is that multiple calls to SetCorrelationId with the same newCorrelationId but different HiCorrelationId will not generate new Godzilla event (prevents event pollution in a case when FSW reconnects previously disconnected left hearing instrument as a new instrument).
        /// Passing a different newCorrelationId will call the Godzilla event even if parameter newIdGenerated is false since it marks only one change of newCorrelationId whereas newCorrelationId can be set multiple times.
        /// </remarks>
        public void SetCorrelationId(string fittingSessionId, bool newIdGenerated, Guid newCorrelationId, string leftHiCorrelationId, string rightHiCorrelationId)
        {
            // Calls for other sessions are ignored, and an empty GUID throws before any event or
            // state changes.
            if (fittingSessionId != FittingSupport.Value.SessionId)
            {
                return; 
            }

            if (newCorrelationId == Guid.Empty)
            {
                throw new ArgumentException("Newly generated correlationId cannot be an empty GUID!");
            }

            if (newIdGenerated)
            {
                // When an event is tracked, it is tracked before the id is replaced, so it can
                // report the previous id.
                TrackCorrelationIdCreatedEvent(newCorrelationId, leftHiCorrelationId, rightHiCorrelationId);
            }

            SetCorrelationId(newCorrelationId);
        }

        /// <summary>
        /// Keeps the property and the usage-logging service in step; null clears both.
        /// </summary>
        private void SetCorrelationId(Guid? correlationId)
        {
            CorrelationId = correlationId;
            usageLogging.Value.SetCorrelationId(CorrelationId);
        }
    }
}
