/*
 * Turns engine and UI-facing events into calls on the fitting event broker. Most methods forward
 * their arguments unchanged. Others first serialize the payload, such as detection info,
 * connection info, errors, battery status or the communication medium, to an XML string with
 * Serialization.ToXmlString. Connection-status events built from a MediumConnectionSession all go
 * through one private helper. That helper serializes once, records the payload through
 * loggingSupport.UiEventSent and then forwards it. The battery-replaced overload with a delay can
 * raise its event later on a continuation instead of at once.
 */
using Phoenix.Serialize;
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

[Export(typeof(IUICallbacks), IsSingleton = true)]
[Export(typeof(IDetectConnectEngineCallbacks), IsSingleton = true)]
internal sealed class UICallbacks : IUICallbacks, IDetectConnectEngineCallbacks, ILoggable
{
    /// <summary>
    /// Event broker that receives every raised event; despite the field name it is the broker
    /// passed to the constructor.
    /// </summary>
    private readonly IFittingEngineEventBroker callback;

    /// <summary>
    /// Used for two things: the underlying logger exposed as Logging, and the UiEventSent record of
    /// connection-status payloads.
    /// </summary>
    private readonly ILoggingSupport<UICallbacks> loggingSupport;

    /// <inheritdoc/>
    public ILogging Logging { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="UICallbacks"/> class.
    /// </summary>
    [ImportingConstructor]
    public UICallbacks(
        IFittingEngineEventBroker eventBroker,
        ILoggingSupport<UICallbacks> loggingSupport)
    {
        this.callback = eventBroker;
        this.loggingSupport = loggingSupport;
        Logging = loggingSupport.UnderlyingLogger;
    }

    /// <inheritdoc/>
    public void RaiseInstrumentDetected(string fittingSessionId, DetectInformation detectedHi)
    {
        // The detection information reaches the broker only as an XML string, not as an object.
        callback.InstrumentDetected(fittingSessionId, Serialization.ToXmlString(detectedHi, null));
    }

    /// <inheritdoc/>
    public void RaisePlayingSpottingBeepsCompleted(string fittingSessionId, string communicationChannel)
    {
        callback.PlayingSpottingBeepsCompleted(fittingSessionId, communicationChannel);
    }

    /// <inheritdoc/>
    public void RaiseCommunicationError(string fittingSessionId, CommunicationErrorInfo communicationErrorInfo)
    {
        callback.CommunicationError(fittingSessionId, Serialization.ToXmlString(communicationErrorInfo, null));
    }

    /// <summary>
    /// The serialized string is built once and reused, so the logged payload and the one sent to
    /// the broker are identical; this is the only method here that records through UiEventSent.
    /// </summary>
    private void RaiseConnectionStatusChanged(string fittingSessionId, Sideable<ConnectInfo> connectInfo)
    {
        string serializedConnectionInfo = Serialization.ToXmlString(connectInfo, null);
        // Recorded before forwarding, so the record exists even if the broker call throws.
        loggingSupport.UiEventSent(fittingSessionId, serializedConnectionInfo);
        callback.ConnectionStatusChanged(fittingSessionId, serializedConnectionInfo);
    }

    /// <inheritdoc/>
    public void RaiseDisconnectingStarted(string fittingSessionId, Sideable<ConnectInfo> connectInfo)
    {
        callback.DisconnectingStarted(fittingSessionId, Serialization.ToXmlString(connectInfo, null));
    }

    /// <inheritdoc/>
    public void RaiseConnectionStatusWithError(MediumConnectionSession mediumConnectionSession, Sideable<CommunicationErrorInfo>? communicationErrorInfo)
    {
        // Uses the GetConnectInfo form that also takes communication error information, passing
        // null as its second argument; RaiseConnectionStatus uses the single-argument form.
        Sideable<ConnectInfo> connectionInfo = MediumConnectionSessionExtensions.GetConnectInfo(mediumConnectionSession, null, communicationErrorInfo);
        RaiseConnectionStatusChanged(mediumConnectionSession.FittingSessionId, connectionInfo);
    }

    /// <inheritdoc/>
    public void RaiseConnectionStatus(MediumConnectionSession mediumConnectionSession)
    {
        // Both public connection-status methods funnel into the private helper keyed by the
        // session's FittingSessionId.
        Sideable<ConnectInfo> connectionInfo = MediumConnectionSessionExtensions.GetConnectInfo(mediumConnectionSession);
        RaiseConnectionStatusChanged(mediumConnectionSession.FittingSessionId, connectionInfo);
    }

    /// <inheritdoc/>
    public void RaiseDetectionStarted(string fittingSessionId)
    {
        // A new GUID is created on every call, so two detection starts for the same fitting
        // session carry two different DetectSessionId values.
        DetectSessionInfo detectSessionInfo = new()
        {
            DetectSessionId = Guid.NewGuid().ToString()
        };

        callback.DetectionStarted(fittingSessionId, Serialization.ToXmlString(detectSessionInfo, null));
    }

    /// <inheritdoc/>
    public void RaiseDetectionCompleted(string fittingSessionId, bool wasDetectingWithAutoConnect)
    {
        callback.DetectionCompleted(fittingSessionId, wasDetectingWithAutoConnect);
    }

    /// <inheritdoc/>
    public void RaiseMediumDisconnected(string fittingSessionId, bool mediumConnectionExisted)
    {
        callback.MediumDisconnected(fittingSessionId, mediumConnectionExisted);
    }

    /// <inheritdoc/>
    public void CommunicationMediumSpeedChanged(string mediumSessionId, CommunicationMedium medium, bool isHighSpeed)
    {
        // The communication medium is serialized to XML before forwarding, while the speed flag is
        // passed through as a plain bool.
        callback.CommunicationMediumSpeedChanged(mediumSessionId, Serialization.ToXmlString(medium, null), isHighSpeed);
    }

    /// <inheritdoc/>
    public void RaiseInstrumentLoggingDataReady(string fittingSessionId)
    {
        callback.InstrumentLoggingDataReady(fittingSessionId);
    }

    /// <inheritdoc/>
    public void RaiseProgramManagerStateChanged(string fittingSessionId)
    {
        // The broker's second argument is always null from this method.
        callback.ProgramManagerStateChanged(fittingSessionId, null);
    }

    /// <inheritdoc/>
    public void RaiseAutoFitDataRemoved(string sessionId)
    {
        callback.AutoFitResultsRemoved(sessionId);
    }

    /// <inheritdoc/>
    public void RaiseInSituAudiogramRemoved(string sessionId, StrictSide side)
    {
        callback.InSituAudiogramRemoved(sessionId, side);
    }

    /// <inheritdoc/>
    public void RaiseUseInSituAudiogramSettingChanged(string sessionId)
    {
        callback.UseInSituAudiogramSettingChanged(sessionId);
    }

    /// <inheritdoc/>
    public void RaiseConnectCompleted(string fittingSessionId)
    {
        // Logs the method call before forwarding; no other forwarding method here logs its call
        // this way.
        this.Log().ThisMethodCall();
        callback.ConnectCompleted(fittingSessionId);
    }

    /// <inheritdoc/>
    public void RaiseInstrumentSettingsRequerySuggested(string fittingSessionId)
    {
        callback.InstrumentSettingsRequerySuggested(fittingSessionId);
    }

    /// <inheritdoc/>
    public void RaiseSelectionChanged(string sessionId, StrictSide[] sides)
    {
        callback.SelectionChanged(sessionId, sides);
    }

    /// <inheritdoc/>
    public void RaiseSSDChanged(string fittingSessionId, Sideable<bool> clinicalPatientHasSsd)
    {
        callback.SSDChanged(fittingSessionId, clinicalPatientHasSsd);
    }

    /// <inheritdoc/>
    public void RaiseAutoConnectFailed(string fittingSessionId, bool anyReplacementCandidates)
    {
        callback.AutoConnectFailed(fittingSessionId, anyReplacementCandidates);
    }

    /// <inheritdoc/>
    public void RaiseUndoRedoActionsChanged(
        string fittingSessionId,
        string[] undoActionNames,
        string[] redoActionNames)
    {
        callback.UndoRedoActionsChanged(fittingSessionId, undoActionNames, redoActionNames);
    }

    /// <inheritdoc/>
    public void RaiseBatteryStatusChanged(string fittingSessionId, Sideable<BatteryStatus> status)
    {
        callback.BatteryStatusChanged(fittingSessionId, Serialization.ToXmlString(status, null));
    }

    /// <inheritdoc/>
    public void RaiseBatteryChargingStateChanged(string fittingSessionId, params StrictSide[] sides)
    {
        // The params array lets callers list sides individually or pass none, in which case an
        // empty array is forwarded.
        callback.BatteryChargingStateChanged(fittingSessionId, sides);
    }

    /// <inheritdoc/>
    public void RaiseBatteryReplaced(string fittingSessionId, StrictSide[] sides)
    {
        callback.BatteryReplaced(fittingSessionId, sides);
    }

    /// <inheritdoc/>
    public void RaiseBatteryReplaced(string fittingSessionId, StrictSide[] sides, TimeSpan delay)
    {
        // A positive delay schedules the two-argument overload on a continuation and returns at
        // once without waiting on it; a zero or negative delay raises immediately. E.g. two
        // seconds returns now and the broker sees the event about two seconds later.
        if (delay > TimeSpan.Zero)
        {
            Task.Delay(delay).ContinueWith(_ => RaiseBatteryReplaced(fittingSessionId, sides));
        }
        else
        {
            RaiseBatteryReplaced(fittingSessionId, sides);
        }
    }

    /// <inheritdoc/>
    public void RaiseBcInclusionChanged(string fittingSessionId)
    {
        callback.BcInclusionChanged(fittingSessionId);
    }

    /// <inheritdoc/>
    public void RaiseNoahOfficeLockableState(string fittingSessionId, bool lockState)
    {
        callback.NoahOfficeLockableState(fittingSessionId, lockState);
    }

    /// <inheritdoc/>
    public void RaiseIncompatibleProgramsResolved(string fittingSessionId)
    {
        callback.IncompatibleProgramsResolved(fittingSessionId);
    }

    /// <inheritdoc/>
    public void RaiseAvailableInstrumentsChanged()
    {
        callback.AvailableInstrumentsChanged();
    }

    /// <inheritdoc/>
    public void RaiseInstrumentWithCorruptedFirmwareDetected(string fittingSessionId)
    {
        callback.InstrumentWithCorruptedFirmwareDetected(fittingSessionId);
    }

    /// <inheritdoc/>
    public void RaiseEndUserSettingsChanged(string fittingSessionId, StrictSide[] sides, string settingName, Sideable<string> newValue, string unitName = "")
    {
        // The unit name defaults to an empty string and is forwarded as given.
        callback.EndUserSettingsChanged(fittingSessionId, sides, settingName, newValue, unitName);
    }

    /// <inheritdoc/>
    public void RaiseTrialPeriodChanged(string fittingSessionId, StrictSide side, string data)
    {
        callback.TrialPeriodChanged(fittingSessionId, side, data);
    }

    /// <inheritdoc/>
    public void RaiseSmartSpeakerModuleChangedBinaural(string fittingSessionId, StrictSide[] sides)
    {
        callback.SmartSpeakerModuleChangedBinaural(fittingSessionId, sides);
    }

    /// <inheritdoc/>
    public void RaiseDisconnectingStarted(MediumConnectionSession mediumConnectionSession)
    {
        // Builds the connect information from the session, then reuses the string-keyed overload
        // with the session's FittingSessionId.
        Sideable<ConnectInfo> connectionInfo = MediumConnectionSessionExtensions.GetConnectInfo(mediumConnectionSession);
        RaiseDisconnectingStarted(mediumConnectionSession.FittingSessionId, connectionInfo);
    }

    /// <inheritdoc/>
    public void RaiseConnectionStatusChanged(MediumConnectionSession mediumConnectionSession)
    {
        // Same path as RaiseConnectionStatus, so this event is also recorded through UiEventSent
        // before it is forwarded.
        RaiseConnectionStatus(mediumConnectionSession);
    }
}
