/*
 * Starts, runs and closes hearing-instrument firmware upgrade sessions for the UI by passing calls
 * on to the upgrade managers, and re-raises the managers' published events as .NET events of its
 * own. Each start method creates a new detect id and stores it as the current one. The upgrade
 * event handlers drop any event whose upgrade session id and detect id do not match the current
 * pair, so events from an earlier detect do not reach subscribers. Initialize must run before
 * anything is relayed. Cloud requests get cancellation tokens that are cancelled together.
 * Preference, activation and price point changes clear the upgrade-available notification and
 * invalidate cached update packages for each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // 202's HipcConfiguration extensions (171 repeats Style with the same signature; this inner import is found first)

    /// <summary>
    /// Carries one side's elapsed upgrade time from the progress timers; it is passed on unchanged
    /// through InstrumentUpgradeProgressChanged.
    /// </summary>
    public class ProgressTimerEventArgs : EventArgs
    {
        public readonly StrictSide Side;
        public readonly int ElapsedTime;

        public ProgressTimerEventArgs(StrictSide side, int elapsedTime)
        {
            Side = side;
            ElapsedTime = elapsedTime;
        }
    }

    /// <summary>
    /// Exported as a singleton under four interfaces, so every consumer shares one instance and
    /// therefore one current detect id and one token list.
    /// </summary>
    [Export(typeof(IInstrumentFirmwareUpgradeSupport), typeof(IFirmwareUpgradeSupport), typeof(IFirmwareUpgradeInformationProvider), typeof(IPhoenixModule), IsSingleton = true)]
    internal class InstrumentFirmwareUpgradeSupport : Module, IInstrumentFirmwareUpgradeSupport, IFirmwareUpgradeSupport, IFirmwareUpgradeInformationProvider, ILoggable
    {
        private readonly Lazy<IHiFirmwareUpgradeManager> hiFirmwareUpgradeManager;
        private readonly Lazy<IFirmwareUpgradeManager> firmwareUpgradeManager;
        private readonly Lazy<IProgressTimers> progressTimers;
        private readonly Lazy<UpgradeFlowDecisionMaker> upgradeFlowDecisionMaker;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<INotificationCenter> notificationCenter;
        private readonly Lazy<IUiLocaleManager> uiLocaleManager;
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly Lazy<IPhoenixApplicationSettings> applicationSettings;
        private IPhoenixApplicationSettings ApplicationSettings => applicationSettings.Value;
        /// <summary>
        /// Counts detect ids made by this instance; it is only changed through
        /// Interlocked.Increment in CreateDetectId.
        /// </summary>
        private int detectCounter;
        /// <summary>
        /// Null until the first start call and again after CloseUpgradeSession; it is compared with
        /// the DetectId of each incoming upgrade event.
        /// </summary>
        private string currentDetectId;
        /// <summary>
        /// Read once at construction and fixed for the singleton's lifetime, so every session and
        /// detect id this instance handles is tied to this value.
        /// </summary>
        private readonly string currentUpgradeSessionId;
        private readonly UpgradeScope currentUpgradeScope;
        private readonly Lazy<ILogging<InstrumentFirmwareUpgradeSupport>> logging;
        public ILogging Logging => logging?.Value;
        /// <summary>
        /// True only when the application setting parses as the boolean true; a missing or
        /// unparsable setting gives false.
        /// </summary>
        private readonly bool allowDevelopmentPackages;

        [ImportingConstructor]
        public InstrumentFirmwareUpgradeSupport(
            Lazy<IHiUpgradeSessionInformationProvider> hiFirmwareUpgradeSessionInformationProvider,
            Lazy<IHiFirmwareUpgradeManager> hiFirmwareUpgradeManager,
            Lazy<IFirmwareUpgradeManager> firmwareUpgradeManager,
            Lazy<IProgressTimers> progressTimers,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            [Instance("BondingListBackupHelper")] Lazy<UpgradeFlowDecisionMaker> upgradeFlowDecisionMaker,
            IModuleSupport moduleSupport,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            [Instance(IsOptional = true)] Lazy<INotificationCenter> notificationCenter,
            Lazy<IUiLocaleManager> uiLocaleManager,
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IPhoenixApplicationSettings> applicationSettings,
            [Instance(IsOptional = true)] Lazy<ILogging<InstrumentFirmwareUpgradeSupport>> logging = null)
            : base(moduleSupport)
        {
            this.hiFirmwareUpgradeManager = hiFirmwareUpgradeManager;
            this.firmwareUpgradeManager = firmwareUpgradeManager;
            this.progressTimers = progressTimers;
            this.provideFittingSession = provideFittingSession;
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.upgradeFlowDecisionMaker = upgradeFlowDecisionMaker;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.preferenceManager = preferenceManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.notificationCenter = notificationCenter;
            this.uiLocaleManager = uiLocaleManager;
            this.phoenixVersion = phoenixVersion;
            this.applicationSettings = applicationSettings;
            this.logging = logging;

            // Unlike the other lazies, the session information provider is resolved here at
            // construction, because its id and scope are copied into readonly fields.
            currentUpgradeSessionId = hiFirmwareUpgradeSessionInformationProvider.Value.SessionId;
            currentUpgradeScope = hiFirmwareUpgradeSessionInformationProvider.Value.Scope;
            // Example: "True" or "true" parse to true; "yes" fails TryParse and gives false; a
            // null lookup also fails TryParse, so the flag stays false.
            allowDevelopmentPackages = bool.TryParse(ApplicationSettings.LookupValue("AllowOfflineDevelopmentPackages"), out var allowPackages) && allowPackages;
        }

        public event EventHandler<InstrumentUpgradeAbortedEvent> InstrumentUpgradeAborted;
        public event EventHandler<BondingListBackupFailedEvent> BondingListBackupFailed;
        public event EventHandler<InstrumentUpgradeCloudCommunicationOccurredEvent> InstrumentUpgradeCloudCommunicationOccurred;
        public event EventHandler<InstrumentUpgradeErrorEvent> InstrumentUpgradeError;
        public event EventHandler<ProgressTimerEventArgs> InstrumentUpgradeProgressChanged;
        public event EventHandler<InstrumentUpgradeSucceededEvent> InstrumentUpgradeSucceeded;
        public event EventHandler<InstrumentDetectionStatusChangedEvent> InstrumentDetectionStatusChanged;
        public event EventHandler<InstrumentToUpdateDetectedOnWrongSideEvent> InstrumentDetectedOnWrongSide;

        /// <summary>
        /// Grows by one for each tracked cloud request, and is only emptied by CancelAllTokens.
        /// </summary>
        private readonly IList<CancellationTokenSource> cancellationTokenSources = new List<CancellationTokenSource>();

        /// <summary>
        /// Replaces the current detect id before the call, so events still arriving from a previous
        /// detect no longer pass IsContextCurrent. This path creates no cancellation token.
        /// </summary>
        public void StartByDetecting(UpgradeCommunicationMedium medium)
        {
            currentDetectId = CreateDetectId();
            hiFirmwareUpgradeManager.Value.DetectInUpgradeSession(currentUpgradeSessionId, currentDetectId, medium, phoenixVersion.Value.Version);
        }

        public void StartWithConnected()
        {
            StartWithConnectedCore(false);
        }

        public void StartWithConnectedAndHandleConnectionLost()
        {
            StartWithConnectedCore(true);
        }

        /// <summary>
        /// Starts a session for instruments already found by serial, using a fresh detect id and a
        /// tracked cancellation token so the request can be cancelled later.
        /// </summary>
        public void StartWithDetected(Sideable<string> serials)
        {
            var preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);
            currentDetectId = CreateDetectId();
            hiFirmwareUpgradeManager.Value.StartUpgradeSessionForDetected(
                provideFittingSession.Value.SessionId,
                currentUpgradeSessionId,
                currentDetectId,
                currentUpgradeScope,
                communicationDevicesProvider.Value.SelectedCommunicationDevice.IsHighSpeed,
                preferredUpdateMode,
                serials,
                allowDevelopmentPackages,
                CreateTokenForRequest());
        }

        /// <summary>
        /// Runs under the detect id from the latest start call; if no start call came first, or
        /// after CloseUpgradeSession, that id is null.
        /// </summary>
        public void Upgrade(IReadOnlyCollection<StrictSide> sidesToUpdate)
        {
            hiFirmwareUpgradeManager.Value.Upgrade(currentUpgradeSessionId, currentDetectId, sidesToUpdate, upgradeFlowDecisionMaker.Value);
        }

        /// <summary>
        /// Calling this without an open detect, or a second time, does nothing. Clearing the id
        /// after closing makes later events for the closed detect fail the context check.
        /// </summary>
        public void CloseUpgradeSession()
        {
            if (currentDetectId == null)
            {
                return;
            }

            hiFirmwareUpgradeManager.Value.CloseUpgradeSession(currentUpgradeSessionId, provideFittingSession.Value.SessionId, currentDetectId);
            currentDetectId = null;
        }

        public void RetryRegisterUpdates()
        {
            // Example: an upgrade session id of "U1" gives the register id "RR/U1"; retries within
            // one session always reuse the same id.
            var registerId = "RR/" + currentUpgradeSessionId;
            hiFirmwareUpgradeManager.Value.RetryRegisterUpgrade(registerId, currentUpgradeSessionId);
        }

        public void PauseProgress()
        {
            progressTimers.Value.PauseTimers();
        }

        public void UnpauseProgress()
        {
            progressTimers.Value.ResumeTimers();
        }

        /// <summary>
        /// Both ids must be equal as strings. While no detect is open the current detect id is
        /// null, so only events with a null detect id would match.
        /// </summary>
        public bool IsContextCurrent(string upgradeId, string detectId)
        {
            return upgradeId == currentUpgradeSessionId && detectId == currentDetectId;
        }

        /// <summary>
        /// If the selection is empty, or any selected instrument supports wireless upgrade, the
        /// stored preference decides. Only when instruments are selected and none of them support
        /// it is LowSpeed forced. Example: left supports it, right does not, so the preference is
        /// returned.
        /// </summary>
        public UpdateMode GetUpdateMode()
        {
            var instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(provideFittingSession.Value.SessionId);
            if (instruments.Any())
            {
                var supportsHighSpeed = instruments.Any(i => i.SupportsWirelessUpgrade);
                if (!supportsHighSpeed)
                {
                    return UpdateMode.LowSpeed;
                }
            }

            return preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);
        }

        /// <summary>
        /// Returns zero when no communication device is selected, no instruments are selected, or
        /// the device does not map to an upgrade medium; otherwise the firmware manager gives the
        /// estimate.
        /// </summary>
        public TimeSpan GetEstimatedUpgradeTime()
        {
            var instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(provideFittingSession.Value.SessionId);
            var communicationMediumData = communicationDevicesProvider.Value.SelectedCommunicationDevice;

            if (communicationMediumData == null || !instruments.Any())
            {
                return TimeSpan.Zero;
            }

            var medium = communicationMediumData.ToUpgradeCommunicationMedium();

            if (!medium.HasValue)
            {
                return TimeSpan.Zero;
            }

            // The first selected instrument supplies generation, style and wireless support for
            // the whole estimate; HasBoth below only adds whether two sides are selected.
            var instrument = instruments.AsEnumerable().First();

            // Only the medium changes here; the instrument's lack of wireless upgrade support is
            // still passed on below.
            if (!instrument.SupportsWirelessUpgrade && communicationMediumData.IsWireless)
            {
                medium = UpgradeCommunicationMedium.NoahLinkWireless; // was OnEar, which 200 does not hold: 225 times a wireless medium for an instrument without wireless upgrade from its old-generation table's Wireless row (HiEstimatedUpdateTime)
            }

            return firmwareUpgradeManager.Value.GetEstimatedFirmwareUpdateDuration(
                medium.Value,
                instrument.GetGeneration(),
                instrument.InstrumentId.Style(),
                instrument.SupportsWirelessUpgrade,
                instruments.HasBoth());
        }

        public void CancelAllCloudRequests()
        {
            CancelAllTokens();
        }

        /// <summary>
        /// Sends only selected sides that are not already connected. Example: with Left and Right
        /// selected and Left connected, only Right is passed.
        /// </summary>
        private void StartWithConnectedCore(bool shouldHandleConnectionLost)
        {
            var fittingSessionId = provideFittingSession.Value.SessionId;
            // If the optional lazy is null, no sides count as connected and every selected side is
            // passed on.
            var connectedSides = connectedSidesInfo?.Value.ConnectedSides ?? Array.Empty<StrictSide>();
            var instrumentsToUpdateSides = instrumentSelectionManager.Value
                .GetInstrumentSelectionSnapshot(fittingSessionId)
                .StrictSides()
                .Where(side => !connectedSides.Contains(side))
                .ToArray();
            var preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);
            currentDetectId = CreateDetectId();
            hiFirmwareUpgradeManager.Value.StartUpgradeSessionForConnected(
                provideFittingSession.Value.SessionId,
                currentUpgradeSessionId,
                currentDetectId,
                currentUpgradeScope,
                communicationDevicesProvider.Value.SelectedCommunicationDevice.IsHighSpeed,
                preferredUpdateMode,
                shouldHandleConnectionLost,
                allowDevelopmentPackages,
                instrumentsToUpdateSides);
        }

        /// <summary>
        /// Uses the current UI locale and preferred update mode, and a tracked token, so
        /// CancelAllCloudRequests or shutdown can cancel the check.
        /// </summary>
        public void CheckForHIFirmwareUpgrade(string fittingSessionId, StrictSide side)
        {
            var preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);
            firmwareUpgradeManager.Value.CheckForHIFirmwareUpgrade(
                currentUpgradeSessionId,
                fittingSessionId,
                side,
                uiLocaleManager.Value.CurrentLocale.Id,
                preferredUpdateMode,
                allowDevelopmentPackages,
                CreateTokenForRequest());
        }

        /// <summary>
        /// Unlike the check above, this call gets no cancellation token, so CancelAllTokens cannot
        /// cancel it.
        /// </summary>
        public ReleasePackageDetails GetReleasePackageDetails(string fittingSessionId, StrictSide side)
        {
            var preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);

            return firmwareUpgradeManager.Value.GetReleasePackageDetails(
                fittingSessionId,
                currentUpgradeSessionId,
                side,
                uiLocaleManager.Value.CurrentLocale.Id,
                preferredUpdateMode);
        }

        /// <summary>
        /// None of the handlers below run until this subscription is made.
        /// </summary>
        public override void Initialize()
        {
            Subscribe();
        }

        /// <summary>
        /// Raises the event for subscribers first and then stops every side's progress timer, since
        /// an abort ends the whole upgrade.
        /// </summary>
        private void OnInstrumentUpgradeAborted(InstrumentUpgradeAbortedEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            InstrumentUpgradeAborted?.Invoke(this, obj);
            progressTimers.Value.StopTimers();
        }

        private void OnBondingListBackupFailed(BondingListBackupFailedEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            BondingListBackupFailed?.Invoke(this, obj);
        }

        private void OnInstrumentUpgradeCloudCommunicationOccurred(InstrumentUpgradeCloudCommunicationOccurredEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            InstrumentUpgradeCloudCommunicationOccurred?.Invoke(this, obj);
        }

        /// <summary>
        /// Stops only the failing side's timer; the other side's timer keeps counting.
        /// </summary>
        private void OnInstrumentUpgradeError(InstrumentUpgradeErrorEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            InstrumentUpgradeError?.Invoke(this, obj);
            progressTimers.Value.StopTimer(obj.Side);
        }

        /// <summary>
        /// Timer ticks are not checked for context; they are re-raised with this instance as
        /// sender.
        /// </summary>
        private void OnInstrumentUpgradeProgressChanged(object sender, ProgressTimerEventArgs obj)
        {
            InstrumentUpgradeProgressChanged?.Invoke(this, obj);
        }

        /// <summary>
        /// Virtual so that derived classes can change what happens on success; like the error path,
        /// it stops only that side's timer.
        /// </summary>
        protected virtual void OnInstrumentUpgradeSucceeded(InstrumentUpgradeSucceededEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            InstrumentUpgradeSucceeded?.Invoke(this, obj);
            progressTimers.Value.StopTimer(obj.Side);
        }

        private void OnInstrumentDetectionStatusChanged(InstrumentDetectionStatusChangedEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            InstrumentDetectionStatusChanged?.Invoke(this, obj);
        }

        /// <summary>
        /// Raises no event of its own; starting the side's timer is what later makes
        /// InstrumentUpgradeProgressChanged fire.
        /// </summary>
        private void OnInstrumentUpgradeStarted(InstrumentUpgradeStartEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            progressTimers.Value.StartTimer(obj.Side);
        }

        private void OnInstrumentDetectedOnWrongSide(InstrumentToUpdateDetectedOnWrongSideEvent obj)
        {
            LogEvent();
            if (!IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
            {
                LogWrongContext(obj.UpgradeSessionId, obj.DetectId);
                return;
            }

            InstrumentDetectedOnWrongSide?.Invoke(this, obj);
        }

        /// <summary>
        /// Reacts only to the preferred update mode path. Caches are invalidated for the selected
        /// sides first, so the checks that follow, one per connected side, run under the new mode
        /// and not from cached packages.
        /// </summary>
        protected virtual void OnPreferenceChanged(PreferenceChangedEvent obj)
        {
            LogEvent();
            if (!obj.Path.Equals(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode))
            {
                return;
            }

            RemoveNotificationAndCleanCache();

            foreach (var side in connectedSidesInfo.Value.ConnectedSides)
            {
                CheckForHIFirmwareUpgrade(provideFittingSession.Value.SessionId, side);
            }
        }

        /// <summary>
        /// Only an activation that changed the instruments clears the notification and caches;
        /// other results are just logged.
        /// </summary>
        private void OnInstrumentActivationAttempted(InstrumentActivationEvent obj)
        {
            LogEvent();
            if (obj.ActivationResult == ActivateInstrumentsResult.InstrumentsChanged)
            {
                RemoveNotificationAndCleanCache();
            }
        }

        /// <summary>
        /// Cancels outstanding cloud requests so none continue after shutdown begins.
        /// </summary>
        private void OnApplicationShutdownEvent(ApplicationShutdownEvent e)
        {
            CancelAllTokens();
        }

        /// <summary>
        /// Only the side whose price point changed has its package cache invalidated, although the
        /// notification is removed for all sides.
        /// </summary>
        private void OnPricePointChangeSucceededEvent(PricePointChangeSucceededEvent obj)
        {
            RemoveNotificationAndCleanCache(new List<StrictSide> { obj.Side });
        }

        private void Subscribe()
        {
            SubscribeToEvent<InstrumentDetectionStatusChangedEvent>(OnInstrumentDetectionStatusChanged);
            SubscribeToEvent<InstrumentUpgradeSucceededEvent>(OnInstrumentUpgradeSucceeded);
            SubscribeToEvent<InstrumentUpgradeErrorEvent>(OnInstrumentUpgradeError);
            SubscribeToEvent<InstrumentUpgradeCloudCommunicationOccurredEvent>(OnInstrumentUpgradeCloudCommunicationOccurred);
            SubscribeToEvent<BondingListBackupFailedEvent>(OnBondingListBackupFailed);
            SubscribeToEvent<InstrumentUpgradeAbortedEvent>(OnInstrumentUpgradeAborted);
            SubscribeToEvent<InstrumentUpgradeStartEvent>(OnInstrumentUpgradeStarted);
            SubscribeToEvent<InstrumentToUpdateDetectedOnWrongSideEvent>(OnInstrumentDetectedOnWrongSide);
            // The four non-upgrade events are handled on the framework context; the upgrade events
            // above use the default thread option.
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged, EventThread.FrameworkContext);
            SubscribeToEvent<InstrumentActivationEvent>(OnInstrumentActivationAttempted, EventThread.FrameworkContext);
            SubscribeToEvent<ApplicationShutdownEvent>(OnApplicationShutdownEvent, EventThread.FrameworkContext);
            SubscribeToEvent<PricePointChangeSucceededEvent>(OnPricePointChangeSucceededEvent, EventThread.FrameworkContext);
            // Progress comes straight from the timers through a .NET event, not from the event
            // bus.
            progressTimers.Value.InstrumentUpgradeProgressChanged += OnInstrumentUpgradeProgressChanged;
        }

        /// <summary>
        /// Example: session id "S" with the counter going from 2 to 3 gives "SD:03/" plus a
        /// hyphenated GUID plus "/". The d2 format pads to at least two digits, so a count of 100
        /// gives "100".
        /// </summary>
        private string CreateDetectId()
        {
            return $"{currentUpgradeSessionId}D:{Interlocked.Increment(ref detectCounter):d2}/{Guid.NewGuid():d}/";
        }

        /// <summary>
        /// CallerMemberName fills in the handler's name, so the log shows which event was dropped
        /// along with both id pairs.
        /// </summary>
        protected void LogWrongContext(string upgradeId, string detectId, [CallerMemberName] string callerMemberName = null)
        {
            this.Log().Debug($"Wrong context for /{callerMemberName}/, received upgradeId /{upgradeId}/, current upgradeId /{currentUpgradeSessionId}/, "
                           + $"received detectId /{detectId}/, current detectId /{currentDetectId}/");
        }

        protected void LogEvent([CallerMemberName] string callerMemberName = null)
        {
            this.Log().Debug($"{callerMemberName} called in {nameof(InstrumentFirmwareUpgradeSupport)}");
        }

        /// <summary>
        /// A null list means every selected side; an empty result falls back to both Left and
        /// Right, so at least one side is always invalidated. A caller's empty list would be filled
        /// in place.
        /// </summary>
        protected void RemoveNotificationAndCleanCache(List<StrictSide> sides = null)
        {
            // The notification is removed whatever sides are given; the null-conditional skips
            // this when the optional notification center was not provided.
            notificationCenter?.Value.RemoveNotification("FirmwareUpgradeAvailableNotification");
            sides = sides ?? instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(provideFittingSession.Value.SessionId).StrictSides().ToList();
            if (!sides.Any())
            {
                sides.AddRange(new[] { StrictSide.Left, StrictSide.Right });
            }

            foreach (var side in sides)
            {
                firmwareUpgradeManager.Value.InvalidateUpdatePackageCache(currentUpgradeSessionId, provideFittingSession.Value.SessionId, side);
            }
        }

        /// <summary>
        /// Each source is kept so that CancelAllTokens can cancel it later; only StartWithDetected
        /// and CheckForHIFirmwareUpgrade request tokens.
        /// </summary>
        private CancellationToken CreateTokenForRequest()
        {
            var cts = new CancellationTokenSource();
            cancellationTokenSources.Add(cts);
            return cts.Token;
        }

        /// <summary>
        /// Each source is cancelled and then disposed, and the list is cleared, so earlier tokens
        /// stay cancelled while new requests get fresh sources.
        /// </summary>
        private void CancelAllTokens()
        {
            foreach (var cts in cancellationTokenSources)
            {
                cts.Cancel();
                cts.Dispose();
            }

            cancellationTokenSources.Clear();
        }
    }
}
