/*
 * Connects the given hearing instruments within an existing session and folds the outcome into a
 * new session state. ExecuteAsync runs ConnectToHiAsync for each instrument through
 * ForEachParallelAsync and collects one instrument/status pair per input. Each attempt skips
 * instruments that are updating or already connected. Otherwise it reconnects through the
 * connection manager, disconnecting first if the port already reports Connected, and then
 * refreshes the instrument data through the data supplier. A failure in one attempt becomes a
 * DisconnectedStatus for that instrument instead of an exception. CreateNewSessionState then
 * applies selection and connection status per side, filling any side missing from the results from
 * the tracker's current state.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.InternalFramework;
using ConnectionStatus = Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus.ConnectionStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

/// <summary>
/// Instruments are matched to sides by their Side property, so only the first left entry and the
/// first right entry affect the resulting state.
/// </summary>
public sealed record ConnectCommandParameters(
    IEnumerable<IHearingInstrument> InstrumentsToConnect
);

internal sealed class ConnectCommand :
    IConnectCommand
{
    private readonly IHIConnectionManager _connectionManager;
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IHiDataSupplier _hiDataSupplier;
    /// <summary>
    /// Supplies the fallback instrument and status for any side that has no entry in the connect
    /// results.
    /// </summary>
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<ConnectCommand> _logger;

    public ConnectCommand(
        IHIConnectionManager connectionManager,
        ISessionStateFactory sessionStateFactory,
        IHiDataSupplier hiDataSupplier,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<ConnectCommand> logger)
    {
        _connectionManager = connectionManager;
        _sessionStateFactory = sessionStateFactory;
        _hiDataSupplier = hiDataSupplier;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;
    }

    public CommandPriority Priority => CommandPriority.High;

    public async Task<ISessionState> ExecuteAsync(
        ISessionState previousSessionState,
        ConnectCommandParameters parameters,
        CancellationToken token)
    {
        // previousSessionState supplies the session id for every connect call and each
        // instrument's prior status, which decides whether that instrument is connected again.
        var connectHiStatuses = await parameters.InstrumentsToConnect
            .ForEachParallelAsync(hearingInstrument => ConnectToHiAsync(
                previousSessionState.SessionId,
                hearingInstrument,
                previousSessionState.GetStatusForHi(hearingInstrument),
                token));

        return CreateNewSessionState(previousSessionState, connectHiStatuses);
    }

    private ISessionState CreateNewSessionState(
        ISessionState previousSessionState,
        IReadOnlyList<KeyValuePair<IHearingInstrument, ConnectionStatus>> data)
    {
        // When no result has the given side, FirstOrDefault yields a default pair whose Key and
        // Value are null, which triggers the fallbacks below. For example, connecting only a left
        // instrument takes the right instrument and its status from the tracker.
        var updatedLeft = data.FirstOrDefault(x => x.Key.Side == Syrora.OneApp.Lib.InternalFramework.Side.Left);
        var updatedRight = data.FirstOrDefault(x => x.Key.Side == Syrora.OneApp.Lib.InternalFramework.Side.Right);

        // The fallbacks read _sessionStateTracker.CurrentState, not previousSessionState, so an
        // untouched side reflects whatever the tracker holds at this moment.
        var left = updatedLeft.Key ?? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Left;
        var right = updatedRight.Key ?? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Right;

        var hiGroup = new InstrumentsGroup(left, right);

        // The selection change is applied first, and the status change below is applied to the
        // state this call returns.
        var newSessionState =
            _sessionStateFactory.WithSelectionChange(previousSessionState, hiGroup, previousSessionState.PairingSessionId);

        var leftStatus = updatedLeft.Value ?? _sessionStateTracker.CurrentState.LeftConnectionStatus;
        var rightStatus = updatedRight.Value ?? _sessionStateTracker.CurrentState.RightConnectionStatus;

        return _sessionStateFactory.WithConnectionStatusChange(newSessionState, leftStatus, rightStatus);
    }

    private async Task<KeyValuePair<IHearingInstrument, ConnectionStatus>> ConnectToHiAsync(
        string? sessionId,
        IHearingInstrument hearingInstrument,
        ConnectionStatus? previousConnectionStatus,
        CancellationToken token)
    {
        ConnectionStatus connectionStatus;
        try
        {
            // Instruments in update state or already reporting ConnectedStatus skip the connect
            // and the data refresh, and are only re-evaluated by GetConnectionStatus.
            if (!hearingInstrument.IsInUpdateState()
                && !previousConnectionStatus.Is<ConnectedStatus>())
            {
                // Cancellation is checked once, before connecting, and the resulting
                // OperationCanceledException is caught below like any other failure and reported
                // as a disconnection.
                token.ThrowIfCancellationRequested();
                await TryConnectInstrumentAsync(sessionId, hearingInstrument);
                // The supplied instrument replaces the local one, so the status and the returned
                // pair reflect the refreshed data; if this call throws, the pair keeps the
                // instrument that was passed in.
                hearingInstrument = await _hiDataSupplier.SupplyDataForHi(sessionId, hearingInstrument);
            }

            connectionStatus = GetConnectionStatus(hearingInstrument);
        }
        catch (Exception ex)
        {
            // The exception message is kept in the status and nothing is rethrown, so ExecuteAsync
            // still receives a pair for this instrument.
            connectionStatus = new DisconnectedStatus(ex.Message);
        }

        return new KeyValuePair<IHearingInstrument, ConnectionStatus>(hearingInstrument, connectionStatus);
    }

    private async Task TryConnectInstrumentAsync(
        string? sessionId,
        IHearingInstrument hearingInstrument)
    {
        // A port already reported Connected is disconnected before connecting again;
        // TryDisconnectAsync swallows disconnect failures, so the connect is attempted either way.
        var connectionState = _connectionManager.GetConnectionState(sessionId!, hearingInstrument.Port!);
        if (connectionState == ConnectionState.Connected)
        {
            await TryDisconnectAsync(sessionId, hearingInstrument.Port!);
        }

        // Connects by port and the instrument's serial number, asking for BLE authentication
        // first; exceptions from this call propagate to ConnectToHiAsync.
        await _connectionManager.ConnectAsync(
            sessionId!,
            hearingInstrument.Port!,
            hearingInstrument.IdentificationData.SerialNumber,
            ConnectionOption.BleAuthenticateFirst);
    }

    private async Task TryDisconnectAsync(
        string? sessionId,
        string port)
    {
        try
        {
            _logger.Information("Trying to disconnect from {port}", port);
            await _connectionManager.DisconnectAsync(sessionId!, port, DisconnectOption.None);
        }
        catch (Exception ex)
        {
            // The error is logged and swallowed so that the following connect still runs.
            _logger.Error(ex, "Failed to disconnect from {port}", port);
        }
    }

    /// <summary>
    /// Arms are checked in order: an instrument with an incomplete fitting reports
    /// IncompleteFitting even if it is also in update state, and a null instrument falls to the
    /// last arm and reports ConnectedStatus.
    /// </summary>
    private static ConnectionStatus GetConnectionStatus(IHearingInstrument? instrument) => instrument switch
    {
        { } when instrument.IsIncompleteFittingSession() || instrument.IsIncompleteRemoteFitting() =>
            new IncompleteFitting(),
        { } when instrument.IsInUpdateState() =>
            new FwUpdateUnfinished(),
        _ =>
            new ConnectedStatus()
    };
}
