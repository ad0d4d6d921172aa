/*
 * Turns session-state and connection-monitor streams into connectivity log events and
 * performance-measurement steps. Start subscribes five Rx pipelines into one CompositeDisposable,
 * and Dispose ends them all, so nothing is logged before Start runs. The left and right
 * connection-status streams are de-duplicated and passed to per-side handlers. Each handler keeps
 * the side's previous status and a stopwatch, so it can time a reconnect from Disconnected through
 * Connecting to Connected. Error events from the connection monitor are matched to a selected
 * instrument by port and logged as connection-lost and communication-error events. A static helper
 * maps streaming device types to bonded device types.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity.Models;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

/// <summary>
///     Logs the HiConnection states and errors in the application.
/// </summary>
public sealed class HiConnectionLogger : IAppStartService, IDisposable
{
    /// <summary>
    /// Measures the left side's Connecting-to-Connected time after a Disconnected status; it is
    /// cleared whenever any other non-Connecting status arrives.
    /// </summary>
    private readonly Stopwatch _leftStopwatch = new();

    private readonly IConnectionMonitor _connectionMonitor;
    private readonly IConnectivityEventLogger _eventLogger;
    private readonly ISessionStateTracker _sessionStateTracker;

    private readonly IAppLogger<HiConnectionLogger> _logger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Holds the last non-Connecting status per side and is null until the first one arrives.
    /// Because null is not DisconnectedStatus, a first Connecting status does not start a
    /// stopwatch.
    /// </summary>
    private ConnectionStatus? _leftPreviousConnectionStatus;
    private ConnectionStatus? _rightPreviousConnectionStatus;
    private readonly Stopwatch _rightStopwatch = new();
    private readonly CompositeDisposable _subscriptions = new();

    /// <summary>
    ///     Initializes a new instance of the class.
    ///     Logs the connectivity between the application and the hearing instruments.
    /// </summary>
    /// <param name="connectionMonitor">Provider that listens to HAL connectivity.</param>
    /// <param name="sessionStateTracker">Provider of the application-state (contains the connection status).</param>
    /// <param name="eventLogger">LogPoints contract for logging connectivity events.</param>
    /// <param name="logger">Is used for logs.</param>
    /// <param name="performanceMeasurementService">Performance measurement service instance.</param>
    public HiConnectionLogger(IConnectionMonitor connectionMonitor,
        ISessionStateTracker sessionStateTracker,
        IConnectivityEventLogger eventLogger,
        IAppLogger<HiConnectionLogger> logger,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _connectionMonitor = connectionMonitor;
        _sessionStateTracker = sessionStateTracker;
        _eventLogger = eventLogger;
        _logger = logger;
        _performanceMeasurementService = performanceMeasurementService;
    }

    /// <inheritdoc />
    public void Dispose() => _subscriptions.Dispose();

    /// <inheritdoc />
    public void Start()
    {
        // Every subscription goes into _subscriptions so Dispose releases all of them; calling
        // Start a second time would add a second set and duplicate every log.
        _subscriptions.Add(SubscribeCommunicationError());
        _subscriptions.Add(SubscribeLeftConnectionStatus());
        _subscriptions.Add(SubscribeRightConnectionStatus());
        _subscriptions.Add(SubscribeHisConnected());
        _subscriptions.Add(SubscribeHisActivated());
    }

    /// <summary>
    /// There is no de-duplication, so every emitted state that passes the ConnectedStatus check
    /// records the "HAL Connected" step again.
    /// </summary>
    private IDisposable SubscribeHisConnected() =>
        _sessionStateTracker
            .Where(state => state.AnyStatusIsExactly(typeof(ConnectedStatus)))
            .Do(_ => _performanceMeasurementService.StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)
                .RecordStep("HAL Connected", SensorExecutionMode.Sequential))
            .Subscribe();

    /// <summary>
    /// The step is recorded only on a transition: the previous state passes the ConnectedStatus
    /// check and the current state passes the ActivatedStatus check. The null checks skip pairs
    /// where either state is missing.
    /// </summary>
    private IDisposable SubscribeHisActivated() =>
        _sessionStateTracker
            .PairWithPrevious()
            .Where(state => (state.previous != null) && state.previous.AnyStatusIsExactly(typeof(ConnectedStatus))
                                         && (state.current != null) && state.current.AnyStatusIsExactly(typeof(ActivatedStatus)))
            .Do(_ => _performanceMeasurementService.StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)
                .RecordStep("HAL Activated", SensorExecutionMode.Sequential))
            .Subscribe();

    /// <summary>
    /// Select is used only for its side effects and returns Unit, so both events are sent for each
    /// error event as it arrives.
    /// </summary>
    private IDisposable SubscribeCommunicationError() =>
        _connectionMonitor.Where(e => e is HiConnectionErrorEvent)
            .Select(SendConnectivityErrorEvents)
            .Subscribe();

    /// <summary>
    /// DistinctUntilChanged passes only changed statuses, using ConnectionStatus equality, so the
    /// handler sees transitions rather than repeats.
    /// </summary>
    private IDisposable SubscribeLeftConnectionStatus() =>
        _sessionStateTracker.Select(x => x.LeftConnectionStatus)
            .DistinctUntilChanged()
            .Do(LogLeftHiConnectedAsync)
            .Subscribe();

    private IDisposable SubscribeRightConnectionStatus() =>
        _sessionStateTracker.Select(x => x.RightConnectionStatus)
            .DistinctUntilChanged()
            .Do(LogRightHiConnectedAsync)
            .Subscribe();

    /// <summary>
    /// The lost event is sent before the error event, and both read CurrentState at the moment the
    /// error arrives.
    /// </summary>
    private Unit SendConnectivityErrorEvents(HiConnectionEventBase eventBase)
    {
        SendConnectionLostEvent(eventBase);
        SendConnectionErrorEvent(eventBase);
        return Unit.Default;
    }

    private void SendConnectionLostEvent(HiConnectionEventBase eventBase)
    {
        // This is null when no selected instrument is on the event's port, and then neither branch
        // logs.
        var instrument = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHiByPort(eventBase.Port);

        // Connection-lost is logged only if the session still shows this side as Connected when
        // the error arrives. For example, an error on the left instrument's port while left is
        // Connected logs a lost event for Side.Left.
        if (_sessionStateTracker.CurrentState.LeftConnectionStatus is ConnectedStatus && instrument != null && instrument.Side is Side.Left)
        {
            _logger.Debug("HIConnectionLost event sent; Left HI");
            _eventLogger.LogHiConnectionLostEvent(instrument.Side);
        }

        if (_sessionStateTracker.CurrentState.RightConnectionStatus is ConnectedStatus && instrument != null && instrument.Side is Side.Right)
        {
            _logger.Debug("HIConnectionLost event sent; Right HI");
            _eventLogger.LogHiConnectionLostEvent(instrument.Side);
        }
    }

    private void SendConnectionErrorEvent(HiConnectionEventBase eventBase)
    {
        // The casts rely on SubscribeCommunicationError passing only HiConnectionErrorEvent
        // instances; any other event type here would throw InvalidCastException.
        var errorId = ((HiConnectionErrorEvent)eventBase).ErrorId;
        var errorMessage = ((HiConnectionErrorEvent)eventBase).InfoMessage;
        var isRecoverable = ((HiConnectionErrorEvent)eventBase).Recoverable;
        var sessionState = _sessionStateTracker.CurrentState;

        var instrument = sessionState.SelectedHearingInstruments.GetHiByPort(eventBase.Port);
        // An error on a port with no selected instrument is dropped without any debug log.
        if (instrument == null)
        {
            return;
        }

        _logger.Debug($"HIConnectionError event sent; Side={instrument.Side}, errorId={errorId}, infoMessage={errorMessage}, isRecoverable={isRecoverable}");
        _eventLogger.LogHiCommunicationErrorEvent(instrument.Side, errorId, errorMessage, isRecoverable);
    }

    /// <summary>
    /// Traced example: the previous status is Disconnected; Connecting starts the stopwatch and
    /// leaves the previous status as Disconnected. Connected 2.5 s later logs a reconnect of
    /// 00:00:02.5 and stores Connected. If Connected follows a null or other previous status, it is
    /// logged with no duration.
    /// </summary>
    private void LogLeftHiConnectedAsync(ConnectionStatus currentStatus)
    {
        switch (currentStatus)
        {
            case ConnectingStatus when _leftPreviousConnectionStatus is DisconnectedStatus:
                _leftStopwatch.Start();
                return;

            // The type pattern is further filtered by IsStatusExactly. A Connected status with no
            // selected left instrument skips this case and is stored below without being logged.
            case ConnectedStatus when currentStatus.IsStatusExactly<ConnectedStatus>() && _leftPreviousConnectionStatus is not ConnectedStatus && _sessionStateTracker.CurrentState.SelectedHearingInstruments.Left != null:
                // A duration is measured only after Disconnected. If Connected comes straight
                // after Disconnected with no Connecting, the stopwatch never ran, so it logs
                // "Reconnecting" with 00:00:00.
                var elapsedTime = _leftPreviousConnectionStatus is DisconnectedStatus
                    ? (TimeSpan?)GetElapsedTimeAndStopCounting(_sessionStateTracker.CurrentState.SelectedHearingInstruments.Left)
                    : null;
                SendHiConnectedLogsAsync(_sessionStateTracker.CurrentState.SelectedHearingInstruments.Left, elapsedTime);
                _leftPreviousConnectionStatus = currentStatus;
                return;
        }

        // Connecting is not stored here, so the Disconnected before it stays as the previous
        // status that the Connected case checks.
        if (currentStatus is not ConnectingStatus)
        {
            _leftPreviousConnectionStatus = currentStatus;
            _leftStopwatch.Reset();
        }
    }

    /// <summary>
    /// Same state machine as the left handler, using the right-side status field and stopwatch.
    /// </summary>
    private void LogRightHiConnectedAsync(ConnectionStatus currentStatus)
    {
        switch (currentStatus)
        {
            case ConnectingStatus when _rightPreviousConnectionStatus is DisconnectedStatus:
                _rightStopwatch.Start();
                return;

            case ConnectedStatus when currentStatus.IsStatusExactly<ConnectedStatus>() && _rightPreviousConnectionStatus is not ConnectedStatus && _sessionStateTracker.CurrentState.SelectedHearingInstruments.Right != null:
                var elapsedTime = _rightPreviousConnectionStatus is DisconnectedStatus
                    ? (TimeSpan?)GetElapsedTimeAndStopCounting(_sessionStateTracker.CurrentState.SelectedHearingInstruments.Right)
                    : null;
                SendHiConnectedLogsAsync(_sessionStateTracker.CurrentState.SelectedHearingInstruments.Right, elapsedTime);
                _rightPreviousConnectionStatus = currentStatus;
                return;
        }

        if (currentStatus is not ConnectingStatus)
        {
            _rightPreviousConnectionStatus = currentStatus;
            _rightStopwatch.Reset();
        }
    }

    /// <summary>
    /// The stopwatch is chosen by the instrument's Side, not by the handler that called this. A
    /// side other than Left or Right returns a zero TimeSpan and leaves both stopwatches untouched.
    /// Resetting after the read makes the next measurement start at zero.
    /// </summary>
    private TimeSpan GetElapsedTimeAndStopCounting(IHearingInstrument hearingInstrument)
    {
        var reconnectionDuration = new TimeSpan();
        switch (hearingInstrument.Side)
        {
            case Side.Left:
                _leftStopwatch.Stop();
                reconnectionDuration = _leftStopwatch.Elapsed;
                _leftStopwatch.Reset();
                break;

            case Side.Right:
                _rightStopwatch.Stop();
                reconnectionDuration = _rightStopwatch.Elapsed;
                _rightStopwatch.Reset();
                break;
        }

        return reconnectionDuration;
    }

    /// <summary>
    /// The label depends only on whether a duration was passed: any value, even zero, gives
    /// "Reconnecting"; null gives "Connecting".
    /// </summary>
    private void SendHiConnectedLogsAsync(IHearingInstrument hearingInstrument, TimeSpan? elapsedTime = null)
    {
        var message = elapsedTime is not null ? "Reconnecting" : "Connecting";
        _eventLogger.LogHiConnectedEvent(hearingInstrument.Side, elapsedTime);
        _logger.Debug($"HIConnected event sent, {message}, Side={hearingInstrument.Side}, ReconnectionDuration={elapsedTime}");
    }
}

/// <summary>
///     Helper for <see cref="HiConnectionLogger" />.
/// </summary>
internal static class HiConnectionLoggerHelper
{
    /// <summary>
    /// Any StreamingDeviceType without a listed counterpart maps to null, so callers must handle a
    /// missing bonded type.
    /// </summary>
    internal static BondedDeviceType? MapToBondedDevice(StreamingDeviceType deviceType) =>
        deviceType switch
        {
            // The bonded device types as the contracts declare them (the HAL's device type codes 1-13).
            StreamingDeviceType.HearingInstrument => BondedDeviceType.HearingInstrument,
            StreamingDeviceType.RemoteControl => BondedDeviceType.RemoteControl,
            StreamingDeviceType.Tv => BondedDeviceType.Tva,
            StreamingDeviceType.NewtMicControl => BondedDeviceType.NewtMicControl,
            StreamingDeviceType.AudioClip => BondedDeviceType.ConnectClip,
            StreamingDeviceType.FittingDongle => BondedDeviceType.FittingDongle,
            StreamingDeviceType.IDevice => BondedDeviceType.IphoneOrIpad,
            StreamingDeviceType.NewtMicStreaming => BondedDeviceType.EduMic,
            StreamingDeviceType.Asha => BondedDeviceType.Asha,
            StreamingDeviceType.Eble => BondedDeviceType.Eble,
            StreamingDeviceType.EbleDongle => BondedDeviceType.EbleDongle,
            StreamingDeviceType.EbleDongleEpos => BondedDeviceType.EbleDongleEpos,
            StreamingDeviceType.EbleDongleNightOut => BondedDeviceType.EbleDongleNightOut,
            _ => null
        };
}
