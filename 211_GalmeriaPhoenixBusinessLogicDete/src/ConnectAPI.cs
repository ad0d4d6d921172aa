/*
 * Declares the contracts and enums used by detect-and-connect logic. They cover bonding removal,
 * connect and disconnect operations run under a queue exclusivity context, and connect-session
 * bookkeeping. They also cover detection callbacks, the connect flow's start, conflict-resolution,
 * finalize and end steps, UI event raising, session repair helpers, settings legalization and
 * structured logging. Many asynchronous members take the exclusivity context from the action queue
 * as their first argument, so they run within the caller's queue slot.
 */
using System.Runtime.Versioning;
using System.Threading.Tasks;
// using Syrora.AudiologyService.Contracts;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
// using Galmeria.Phoenix.BusinessLogic.HalDevice;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
// using Galmeria.Phoenix.BusinessLogic.Logging;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// End user bonding delete.
/// </summary>
public interface IBondingSupport
{
    /// <summary>
    /// Delete all prior bondings.
    /// </summary>
    void DeleteBonding(SessionData sessionData,
        MediumConnectionSession mediumConnectionSession,
        StrictSide[] sides,
        Sideable<int> sideableIndex);

    /// <summary>
    /// Takes the same session pair and sides as DeleteBonding but no per-side index.
    /// </summary>
    void UpdatePairedDevicesSessionList(SessionData sessionData,
        MediumConnectionSession mediumConnectionSession,
        StrictSide[] sides);
}

/// <summary>
/// Connection entry points. The two StartConnection overloads differ only by the per-side actions,
/// and the Disconnect overloads only by an explicit side list.
/// </summary>
internal interface IConnectCore
{
    Task StartConnection(IQueueExclusivityContext exclusivityContext, IConnectFlowDecisionMaker decisionMaker,
        string mediumConnectionId);

    /// <summary>
    /// The per-side actions say for each side whether it is absent, left alone or connected.
    /// </summary>
    Task StartConnection(IQueueExclusivityContext exclusivityContext, IConnectFlowDecisionMaker decisionMaker,
        string mediumConnectionId, Sideable<SideAction> sideActions);

    /// <param name="flushData">
    /// Should the session/PMListItem/adprogresslog be cleared after the disconnect? This should always be done except in
    /// the aborted discovery flow.
    /// </param>
    Task Disconnect(IQueueExclusivityContext exclusivityContext, bool flushData = false,
        bool batteryProtectionMode = false, bool clearEndUserSettings = false);

    /// <summary>
    /// Same flags and defaults as the overload above, limited to the given sides; all three flags
    /// default to false.
    /// </summary>
    Task Disconnect(IQueueExclusivityContext exclusivityContext, StrictSide[] sides, bool flushData = false,
        bool batteryProtectionMode = false, bool clearEndUserSettings = false);

    /// <summary>
    /// Takes no flags, unlike the other disconnect methods, which expose flushData and the battery
    /// and settings options.
    /// </summary>
    Task DisconnectWithRevert(IQueueExclusivityContext exclusivityContext);

    /// <summary>
    /// Disconnects medium
    /// </summary>
    Task DisconnectMedium(IQueueExclusivityContext exclusivityContext);
}

/// <summary>
/// Phoenix name for a medium supported.
/// </summary>
public enum MediumProperty
{
    /// <summary>
    /// Medium property names; SerialNo and SerialNumber are separate members with distinct values.
    /// </summary>
    FirmwareVersion,
    DllVersion,
    SerialNo,
    SerialNumber,
    HardwareVersion,
    BatteryLevel,
    BatteryState,
    MediumFirmwareOutdated
}

public interface IConnectSessionSupport
{
    /// <summary>
    /// When the scenario is omitted, UpdateOrCreate is used.
    /// </summary>
    void CreateConnectSession(string fittingSessionId, ConnectScenario connectScenario = ConnectScenario.UpdateOrCreate);

    void EnsureConnectSessionCreated(string fittingSessionId);

    void RemoveConnectSession(string fittingSessionId);

    /// <summary>
    /// Try pattern: returns false when no connect session exists for the fitting session id, in
    /// which case the out value should not be used.
    /// </summary>
    bool TryGetConnectSession(string fittingSessionId, out ConnectSession connectSession);
}

/// <summary>
/// Phoenix name for detection callbacks.
/// </summary>
internal interface IDetectionCallbacksWithAsyncSupport
{
    void DetectError(string sessionId, string errorId, string infoMessage);
    /// <summary>
    /// The only asynchronous callback here, and the only one that takes the exclusivity context and
    /// a medium connection id instead of a session id.
    /// </summary>
    Task DetectionStatusChangedAsync(IQueueExclusivityContext context, string mediumConnectionId, DetectionState status);

    void InstrumentDetected(string sessionId, DetectedInstrumentBase instrument);

    void MediumConnectionError(string sessionId, string errorId, string infoMessage);
}

public interface IDemoFlexUserCounterSerialsAccessor
{
    /// <summary>
    /// The pair lets a caller check whether a serial number is already stored for the session
    /// before saving it.
    /// </summary>
    bool HasSerialNumber(SessionData sessionData, string serialNumber);
    void SaveSerialNumber(SessionData sessionData, string serialNumber);
}

internal interface IDemoFlexUserCounterUpdater
{
    /// <summary>
    /// Takes only the sides that connected, not every requested side.
    /// </summary>
    Task UpdateDemoFlexUserCounters(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
        StrictSide[] connectedSides);
}

/// <summary>
/// Interface for the DetectConnect BusinessLogic
/// </summary>
internal interface IConnectFlowExecutor
{
    /// <returns>
    /// True if flow should be continued; false if the flow should be aborted.
    /// </returns>
    Task<bool> StartFlow(IQueueExclusivityContext exclusivityContext, StrictSide[] sidesToConnect);

    /// <summary>
    /// Takes only the context, with no sides or decisions, unlike the other three steps.
    /// </summary>
    Task EndFlow(IQueueExclusivityContext exclusivityContext);

    /// <summary>
    /// The CombinedResult returned here has the type that FinalizeConnection takes as its
    /// decisions, which ties the two steps together.
    /// </summary>
    Task<CombinedResult> ResolveConflicts(IQueueExclusivityContext exclusivityContext,
        IConnectFlowDecisionMaker decisionMaker, StrictSide[] sidesToConnect);

    /// <summary>
    /// Also receives the per-side actions, so it can tell absent sides from sides to connect; the
    /// bool is its success result.
    /// </summary>
    Task<bool> FinalizeConnection(IQueueExclusivityContext exclusivityContext,
        IConnectFlowDecisionMaker decisionMaker, CombinedResult decisions, Sideable<SideAction> sideActions);
}

internal interface IPersonalDataCleaner
{
    Task ClearPatientPersonalData(SessionData sessionData, StrictSide[] sides);
}

/// <summary>
/// Per-side action; SideNotPresent marks a side with no instrument, None means present but not
/// connected.
/// </summary>
internal enum SideAction
{
    SideNotPresent,

    None,

    Connect
}

internal enum UpgradeErrorType
{
    /// <summary>
    /// Currently the only error kind.
    /// </summary>
    WrongSession,
}

internal interface ISharedEndUserSettingsUtility
{
    /// <summary>
    /// Factory-new state is given per side, and the flag chooses whether the other side's settings
    /// are used.
    /// </summary>
    IEnumerable<ChangedEndUserSetting> MergeSharedEndUserSettingsWithProdRegs(SessionData sessionData, StrictSide side,
        Sideable<bool> isHiFactoryNew, bool useSettingsFromOtherSide);

    bool ValidateSharedEndUserSettings(SessionData sessionData);
}

internal interface ITinnitusSettingsHelper
{
    void ResetTinnitusSettings(SessionData sessionData);
}

/// <summary>
/// UI notifications. Most take a fitting session id, but a few take a medium session, a medium
/// session id or no argument at all.
/// </summary>
public interface IUICallbacks
{
    void RaiseInstrumentDetected(string fittingSessionId, DetectInformation detectedHi);

    void RaisePlayingSpottingBeepsCompleted(string fittingSessionId, string communicationChannel);

    void RaiseCommunicationError(string fittingSessionId, CommunicationErrorInfo communicationErrorInfo);

    void RaiseDisconnectingStarted(string fittingSessionId, Sideable<ConnectInfo> connectInfo);

    /// <summary>
    /// Same as RaiseConnectionStatus, plus a per-side error.
    /// </summary>
    void RaiseConnectionStatusWithError(MediumConnectionSession mediumConnectionSession,
        Sideable<CommunicationErrorInfo> communicationErrorInfo);

    void RaiseConnectionStatus(MediumConnectionSession mediumConnectionSession);

    void RaiseDetectionStarted(string fittingSessionId);

    void RaiseDetectionCompleted(string fittingSessionId, bool wasDetectingWithAutoConnect);

    void RaiseMediumDisconnected(string fittingSessionId, bool mediumConnectionExisted);

    void RaiseAutoFitDataRemoved(string sessionId);
    void RaiseInSituAudiogramRemoved(string sessionId, StrictSide side);

    void RaiseUseInSituAudiogramSettingChanged(string sessionId);

    void RaiseConnectCompleted(string fittingSessionId);

    void RaiseInstrumentSettingsRequerySuggested(string fittingSessionId);

    void RaiseSelectionChanged(string sessionId, StrictSide[] sides);

    void RaiseProgramManagerStateChanged(string fittingSessionId);

    void RaiseSSDChanged(string fittingSessionId, Sideable<bool> clinicalPatientHasSsd);

    void RaiseAutoConnectFailed(string fittingSessionId, bool anyReplacementCandidates);
    void RaiseUndoRedoActionsChanged(string fittingSessionId, string[] undoActionNames, string[] redoActionNames);

    void RaiseBatteryStatusChanged(string fittingSessionId, Sideable<BatteryStatus> status);

    /// <summary>
    /// Uses params, so sides can be passed as separate arguments.
    /// </summary>
    void RaiseBatteryChargingStateChanged(string fittingSessionId, params StrictSide[] sides);

    void RaiseBatteryReplaced(string fittingSessionId, StrictSide[] sides);
    /// <summary>
    /// Overload with a delay; the other overload takes none.
    /// </summary>
    void RaiseBatteryReplaced(string fittingSessionId, StrictSide[] sides, TimeSpan delay);

    void RaiseBcInclusionChanged(string fittingSessionId);

    void RaiseNoahOfficeLockableState(string fittingSessionId, bool lockState);

    void RaiseIncompatibleProgramsResolved(string fittingSessionId);

    void RaiseAvailableInstrumentsChanged();

    void RaiseInstrumentWithCorruptedFirmwareDetected(string fittingSessionId);

    /// <summary>
    /// The new value is given per side, while the setting name applies to all listed sides.
    /// </summary>
    void RaiseEndUserSettingsChanged(string fittingSessionId, StrictSide[] sides, string settingName,
        Sideable<string> newValue, string unitName = "");

    void RaiseTrialPeriodChanged(string fittingSessionId, StrictSide side, string data);

    /// <summary>
    /// Has no Raise prefix and is keyed by a medium session id rather than a fitting session id.
    /// </summary>
    void CommunicationMediumSpeedChanged(string mediumSessionId, CommunicationMedium medium, bool isHighSpeed);

    void RaiseInstrumentLoggingDataReady(string fittingSessionId);

    void RaiseSmartSpeakerModuleChangedBinaural(string fittingSessionId, StrictSide[] sides);
}

/// <summary>
/// Session repair and follow-up helpers for the connect flow; only the prod-regs fix reports a
/// result.
/// </summary>
internal interface IConnectSpecificUtilities
{
    bool IsActiveProgramValid(SessionData sessionData);

    void FixTrimmerLegacyDefects(SessionData sessionData);

    void FixIncompleteProgramSlotData(SessionData sessionData);

    void FixUnreachableProgramSlotData(SessionData session);

    bool FixProdRegsLegacyDefects(SessionData sessionData);

    void ValidateAdaptationManagerProgress(SessionData sessionData);

    /// <summary>
    /// forceNewId asks for a new id even when one could be kept; it acts only on the sides that
    /// connected.
    /// </summary>
    Task AssignCorrelationIdAsync(MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides,
        bool forceNewId);

    Task UpdateSessionWithSetIdentityResolvingKeyAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides);
}

/// <summary>
/// Detection lifecycle: Idle, then Detecting, then Aborting while a running detection is being
/// stopped.
/// </summary>
public enum DetectionStatus
{
    Idle,
    Detecting,
    Aborting
}

internal interface IValidateBinauralSettings
{
    /// <summary>
    /// The binaural check returns a result object, while the monaural one returns only a bool.
    /// </summary>
    SessionSettingsValidationResult LegalizeDataInSession(SessionData sessionData);
}

internal interface IValidateMonauralSettings
{
    bool LegalizeDataInSession(SessionData sessionData);
}

/// <summary>
/// Logging helpers tied to TType; UnderlyingLogger exposes the typed logger for other messages.
/// </summary>
public interface ILoggingSupport<TType>
{
    ILogging<TType> UnderlyingLogger { get; }

    // General
    void HalFacadeDetectCalled(string sessionId);

    void HalFacadeAssignMediumCall();

    void HiFound(string sessionId);

    void HiDetected(string mediumConnectionId, PhoenixCompleteInstrument instrument);

    void DetectedHiProcessed(string sessionId);

    void DetectionStarted(string sessionId);

    void DetectionEnded(string sessionId);

    void CommunicationError(string sessionId, CommunicationErrorLogData logData);

    void DetectionError(string sessionId, DetectErrorLogData logData);

    /// <summary>
    /// Returns an IDisposable so a using block marks the end of the scope when it is disposed.
    /// </summary>
    IDisposable MethodCallScope(string sessionId, string kind, string method);

    /// <summary>
    /// As above for the calling method of TType.
    /// </summary>
    IDisposable MethodCallScope(string sessionId, [System.Runtime.CompilerServices.CallerMemberName] string method = null);

    void UiEventSent(string sessionId, string payload);
}

internal interface ILastSerialNumbersUpdater
{
    /// <summary>
    /// Receives the sides to update as an enumerable, unlike the arrays used elsewhere.
    /// </summary>
    void Subscribe(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
        IEnumerable<StrictSide> sidesToUpdate);
}
