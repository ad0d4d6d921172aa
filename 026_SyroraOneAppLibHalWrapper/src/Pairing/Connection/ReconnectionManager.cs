/*
 * Restores connections to the session's selected hearing instruments when their BLE ports become
 * available again. ReconnectAsync serializes work per side through two semaphores and a
 * ReconnectionCoordinator. It then filters cached instruments to known ports, tries a direct
 * reconnect through the strategy and falls back to detection for any port that did not succeed.
 * Reconnect results are split by validation outcome: successes are merged with session and cache
 * data, validated and selected; incomplete remote fittings are re-detected; error ports are
 * disconnected; the rest are detected again. CancelActiveTasks swaps the shared internal token
 * source, so calls already linked to the old source are cancelled.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

internal sealed class ReconnectionManager : IReconnectionManager
{
    /// <summary>
    /// Delay after which ports still being worked on switch from Detecting to DetectingLongRunning.
    /// The constructor can override it.
    /// </summary>
    private readonly TimeSpan _detectionExtendedDelay = TimeSpan.FromSeconds(5);
    /// <summary>
    /// One single-slot semaphore per side, so at most one reconnect flow holds a given side at a
    /// time. Both are shared by every ReconnectionCoordinator this instance creates.
    /// </summary>
    private readonly SemaphoreSlim _leftPortConnectingSemaphore = new(1,1);
    private readonly SemaphoreSlim _rightPortConnectingSemaphore = new(1, 1);
    private readonly IReconnectionStrategy _reconnectionStrategy;
    private readonly IPairingManager _pairingManager;
    private readonly IAppLogger<ReconnectionManager> _appLogger;
    private readonly IHearingInstrumentBrandValidator _brandValidator;
    private readonly IHearingInstrumentGenerationValidator _generationValidator;

    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IBleDevicesManager _bleDevicesManager;
    private readonly IHiCommandExecutor _hiCommandExecutor;
    /// <summary>
    /// Threshold for protocol choice: firmware with an HD generation of 5.0 or higher uses Gaia,
    /// and anything lower or unknown uses UTL.
    /// </summary>
    private readonly Version _utlHdGenerationVersion = new(5, 0);
    /// <summary>
    /// Not readonly because CancelActiveTasks replaces it. Each ReconnectAsync call links to
    /// whichever source is current when it starts.
    /// </summary>
    private CancellationTokenSource _internalCancellationTokenSource = new();

    public ReconnectionManager(
        IReconnectionStrategy reconnectionStrategy,
        IPairingManager pairingManager,
        IAppLogger<ReconnectionManager> appLogger,
        IHearingInstrumentBrandValidator brandValidator,
        IHearingInstrumentGenerationValidator generationValidator,
        ISessionStateTracker sessionStateTracker,
        IBleDevicesManager bleDevicesManager,
        IHiCommandExecutor hiCommandExecutor,
        TimeSpan? detectionExtendedDelay = null)
    {
        _reconnectionStrategy = reconnectionStrategy;
        _pairingManager = pairingManager;
        _appLogger = appLogger;
        _brandValidator = brandValidator;
        _generationValidator = generationValidator;
        _sessionStateTracker = sessionStateTracker;
        _bleDevicesManager = bleDevicesManager;
        // A null argument keeps the five-second default set in the field initializer.
        _detectionExtendedDelay = detectionExtendedDelay ?? _detectionExtendedDelay;
        _hiCommandExecutor = hiCommandExecutor;
    }

    public void CancelActiveTasks()
    {
        _appLogger.LogOperationStarted();

        // Cancel comes first so that flows already holding linked tokens from this source observe
        // cancellation. The replacement lets later calls start with a live token.
        _internalCancellationTokenSource.Cancel();
        _internalCancellationTokenSource.Dispose();
        _internalCancellationTokenSource = new CancellationTokenSource();

        _appLogger.LogOperationEnded();
    }

    public async Task ReconnectAsync(
        string[] bleConnectedDevicesPorts,
        bool withDetection = false,
        CancellationToken cancellationToken = default)
    {
        _appLogger.LogOperationStarted();

        // The linked token is cancelled by either the caller's token or CancelActiveTasks. The
        // using declaration disposes it when the method exits.
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
            _internalCancellationTokenSource.Token,
            cancellationToken);
        // A side counts as connecting only when its selected instrument's port is in the given
        // list. An unselected side gives a null port, which matches only a null entry.
        var leftPortConnecting = bleConnectedDevicesPorts.Contains(_sessionStateTracker.CurrentState.SelectedHearingInstruments.Left?.Port);
        var rightPortConnecting = bleConnectedDevicesPorts.Contains(_sessionStateTracker.CurrentState.SelectedHearingInstruments.Right?.Port);
        
        var coordinator = new ReconnectionCoordinator(
            _leftPortConnectingSemaphore,
            _rightPortConnectingSemaphore,
            _appLogger);

        // The coordinator waits here before any work starts. The try/finally below releases what
        // it acquired even when the flow throws or is cancelled, so a failed attempt does not
        // leave a side blocked.
        await coordinator.WaitAsync(
            leftPortConnecting,
            rightPortConnecting,
            linkedCts.Token);

        try
        {
            await StartReconnectFlowAsync(bleConnectedDevicesPorts, withDetection, linkedCts.Token);
        }
        finally
        {
            coordinator.Release();
        }

        _appLogger.LogOperationEnded();
    }

    public async Task ForceReconnectAsync(
        string port)
    {
        _appLogger.LogOperationStarted();

        // IsUsingImplicitStrategy returns a nullable flag. True skips resubscription, while false
        // or null resubscribes. For example, null gives true, so events are unsubscribed before
        // the reconnect and subscribed again after it.
        var shouldResubscribeToBleEvents = _bleDevicesManager.IsUsingImplicitStrategy() is {} isImplicit
            ? !isImplicit
            : true;

        // Every exception from the reconnect, including cancellation, is logged and swallowed, so
        // the resubscription below still runs.
        try
        {
            if(shouldResubscribeToBleEvents)
            {
                _appLogger.Information("Unsubscribing from BLE events on {port}", port);
                _bleDevicesManager.UnsubscribeFromBleEvents(port);
            }

            _appLogger.Information("Reconnecting to {port} by force", port);
            // No caller token is passed, so only CancelActiveTasks can cancel this forced attempt.
            await ReconnectAsync([port]);
        }
        catch (Exception ex)
        {
            _appLogger.Error(ex, "Unable to reconnect by force on port {port}", port);
        }

        if(shouldResubscribeToBleEvents)
        {
            _appLogger.Information("Resubscribing To BLE events for port {port}", port);
            await _bleDevicesManager.SubscribeToBleEvents([port]);
            _appLogger.Information("Resubscribing from BLE events succeeded for port {port}", port);
        }
        
        _appLogger.LogOperationEnded();
    }

    private async Task StartReconnectFlowAsync(
        string[] bleConnectedDevicesPorts,
        bool withDetection,
        CancellationToken cancellationToken)
    {
        _appLogger.LogOperationStarted();

        // Without a session id there is nothing to restore. The method returns quietly, without
        // touching connecting state or throwing.
        if (string.IsNullOrWhiteSpace(_sessionStateTracker.CurrentState.SessionId))
        {
            _appLogger.Information("SessionId is empty. Reconnection aborted!");

            return;
        }

        cancellationToken.ThrowIfCancellationRequested();

        // Only cached instruments whose ports the strategy reports as known are kept. An empty
        // result ends the flow below.
        var availableInstruments = await GetReconnectableInstruments(bleConnectedDevicesPorts);

        if (availableInstruments.Length == 0)
        {
            _appLogger.Information("No instruments to reconnect. Reconnection aborted!");

            return;
        }

        cancellationToken.ThrowIfCancellationRequested();

        await ReconnectToInstrumentsAsync(availableInstruments, withDetection, cancellationToken);

        _appLogger.LogOperationEnded();
    }

    private async Task ReconnectToInstrumentsAsync(
        IHearingInstrument[] instruments,
        bool withDetection,
        CancellationToken cancellationToken)
    {
        _appLogger.LogOperationStarted();

        cancellationToken.ThrowIfCancellationRequested();

        // The protocol is taken from the first instrument only and applied to the whole batch.
        var protocol = GetHearingAidProtocolForReconnect(instruments);
        var ports = instruments.Select(i => i.Port).ToArray();

        // Detection mode skips the direct reconnect attempt and goes straight to detecting and
        // connecting the ports.
        if (withDetection)
        {
            await DetectAndReconnectAsync(ports, cancellationToken);
            return;
        }

        // The direct attempt is wrapped so the ports report Detecting, and DetectingLongRunning if
        // it outlasts the configured delay.
        var reconnectResults = await ExecuteWithConnectingStateChangeAsync(
            () => _reconnectionStrategy.TryReconnectAsync(instruments, protocol, cancellationToken),
            ports,
            cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();

        // A null or empty result gives no per-instrument outcome, so every port falls back to
        // detection.
        if (reconnectResults is null || reconnectResults.Length <= 0)
        {
            await DetectAndReconnectAsync(ports, cancellationToken);
            return;
        }

        // Holds at most one successfully reconnected instrument per side.
        var reconnectedInstruments = GetReconnectedInstruments(reconnectResults);

        if (reconnectedInstruments.HasAnyHi)
        { 
            await UpdateReconnectedInstrumentsAsync(reconnectedInstruments, cancellationToken);
        }
        
        // Order matters here. Successes are selected first, then incomplete fittings are
        // re-detected, then error ports are disconnected. Only ports covered by none of these
        // reach the final detection.
        var portsFlaggedForFittingRecovery = await HandleIncompleteRemoteFitting(reconnectResults, instruments, cancellationToken);

        var disconnectedPorts = await CleanupDisconnectedInstrumentsAsync(reconnectResults, reconnectedInstruments);
        
        // For example, ports [L, R] with both results Success give a count of 2, and the method
        // returns. With only L successful, R goes on to the remaining-ports step.
        if(reconnectedInstruments.GetHiQuantity() == ports.Length)
        {
            _appLogger.Debug("Succeeded. All hearing instruments reconnected.");
            return;
        }

        await DetectAndReconnectRemainingPortsAsync(ports,
            reconnectedInstruments,
            disconnectedPorts,
            portsFlaggedForFittingRecovery,
            cancellationToken);
    }

    private async Task<string[]> HandleIncompleteRemoteFitting(
        ReconnectionResult[] reconnectionResult,
        IHearingInstrument[] instruments,
        CancellationToken cancellationToken)
    {
        // Collects, per side, the instruments whose reconnect validation reported an incomplete
        // remote fitting.
        var incompleteFittingInstruments = GetInstrumentsWithValidationResult(reconnectionResult, ValidationResult.FailedIncompleteRemoteFitting);

        var handledPorts = Array.Empty<string>();

        var leftIsIncomplete = incompleteFittingInstruments.Left is not null;
        var rightIsIncomplete = incompleteFittingInstruments.Right is not null;

        if(leftIsIncomplete || rightIsIncomplete)
        {
            // Only the ports of the incomplete sides are detected again.
            var instrumentsGroup = await DetectInstrumentsAsync([.. incompleteFittingInstruments.GetHiPorts()], cancellationToken);

            // Ports count as handled only when the detection returns exactly the incomplete sides.
            // For example, if only the left side is incomplete but detection returns both sides,
            // the result is empty. The left port then stays in the remaining set and is detected
            // again later.
            handledPorts = (leftIsIncomplete, rightIsIncomplete) switch
            {
                (true, true) when instrumentsGroup?.Left is not null && instrumentsGroup.Right is not null =>
                [
                    instrumentsGroup.Left.Port,
                    instrumentsGroup.Right.Port
                ],
                (true, false) when instrumentsGroup?.Left is not null && instrumentsGroup.Right is null =>
                [
                    instrumentsGroup.Left.Port
                ],
                (false, true) when instrumentsGroup is not null && instrumentsGroup.Left is null && instrumentsGroup.Right is not null =>
                [
                    instrumentsGroup.Right.Port
                ],
                _ => Array.Empty<string>()
            };
        }
        // Runs even when neither side is incomplete, with both flags false, so each reconnect
        // attempt reports the incomplete-fitting state for all attempted instruments.
        var command = new UpdateIncompleteRemoteFittingStateCommandParameters(
                instruments, 
                leftIsIncomplete, 
                rightIsIncomplete);
        await _hiCommandExecutor.ExecuteStateChangingCommand<IUpdateIncompleteRemoteFittingStateCommand, UpdateIncompleteRemoteFittingStateCommandParameters>(command, cancellationToken);

        return handledPorts;
    }

    /// <summary>
    /// True when any result for the given side carries the incomplete remote fitting validation
    /// outcome.
    /// </summary>
    public bool IsRecoveryRequired(Side side, ReconnectionResult[] reconnectResults)
    {
        return reconnectResults.Any(r => r.Instrument.Side == side
            && r.ValidationResult is ValidationResult.FailedIncompleteRemoteFitting);
    }

    private HearingAidProtocol? GetHearingAidProtocolForReconnect(IHearingInstrument[] hearingInstruments)
    {
        // An empty instrument array yields no protocol.
        var firstInstrument = hearingInstruments.FirstOrDefault();

        if (firstInstrument is null)
            return null;

        // A missing HD generation version is treated as below 5.0, which gives UTL.
        var isHdGen5OrAbove = firstInstrument.FirmwareData.HdGenerationVersion != null &&
            firstInstrument.FirmwareData.HdGenerationVersion >= _utlHdGenerationVersion;

        return isHdGen5OrAbove ? HearingAidProtocol.Gaia : HearingAidProtocol.UTL;
    }

    private async Task DetectAndReconnectRemainingPortsAsync(
        string[] ports,
        InstrumentsGroup reconnectedInstruments,
        string[] disconnectedPorts,
        string[] portsFlaggedForFittingRecovery,
        CancellationToken cancellationToken)
    {
        _appLogger.LogOperationStarted();

        _appLogger.Debug("Left hearing aid reconnected: {LeftHiReconnected}, right hearing aid reconnected: {RightHiReconnected}",
            reconnectedInstruments.Left != null,
            reconnectedInstruments.Right != null);

        // Remaining ports are the attempted ports minus successes, error ports and ports already
        // handled for fitting recovery. For example, ports [A, B] with A successful and B an error
        // leave nothing, so no detection runs.
        var remainingPorts = ports
            .Except(reconnectedInstruments.GetHiPorts())
            .Except(disconnectedPorts)
            .Except(portsFlaggedForFittingRecovery)
            .ToArray();

        cancellationToken.ThrowIfCancellationRequested();
        if (remainingPorts.Length != 0)
        {
            _appLogger.Debug("Detecting and reconnecting remaining ports: {RemainingPorts}", remainingPorts);
            await DetectAndReconnectAsync(remainingPorts, cancellationToken);
        }

        _appLogger.LogOperationEnded();
    }

    private async Task<string[]> CleanupDisconnectedInstrumentsAsync(
        ReconnectionResult[] reconnectResults,
        InstrumentsGroup reconnectedInstruments)
    {
        // Only results marked Error are disconnected here. Other failing outcomes are left for the
        // remaining-ports detection.
        var errorPorts = reconnectResults
            .Where(r => r.ValidationResult == ValidationResult.Error)
            .Select(r => r.Instrument.Port)
            .ToArray();

        if (errorPorts?.Length > 0)
        {
            _appLogger.Debug("Errors occurred during reconnection: {Errors}", errorPorts);
            // The successful group is passed along with the error ports when the strategy is asked
            // to disconnect what was not reconnected.
            await CompleteReconnectionAsync(reconnectedInstruments, errorPorts);
        }

        return errorPorts ?? [];
    }

    private static InstrumentsGroup GetReconnectedInstruments(ReconnectionResult[] reconnectResults)
    {
        return GetInstrumentsWithValidationResult(reconnectResults, ValidationResult.Success);
    }

    private static InstrumentsGroup GetInstrumentsWithValidationResult(
        ReconnectionResult[] reconnectResults,
        ValidationResult validationResult)
    {
        var hearingInstruments = reconnectResults
            .Where(r => r.ValidationResult == validationResult)
            .Select(r => r.Instrument)
            .ToArray();

        // Only the first matching instrument per side is used. Further results for the same side
        // are ignored.
        return new InstrumentsGroup(
            hearingInstruments.FirstOrDefault(i => i.Side == Side.Left),
            hearingInstruments.FirstOrDefault(i => i.Side == Side.Right));
    }
    private async Task DetectAndReconnectAsync(string[] ports, CancellationToken cancellationToken)
    {
        _appLogger.LogOperationStarted();

        var detectedInstruments = await DetectInstrumentsAsync(ports, cancellationToken);

        // When nothing is detected, all given ports are handed to the strategy for disconnection
        // with a null group.
        if (detectedInstruments is null)
        {
            _appLogger.Debug("Cannot detect any hearing instrument. Reconnection aborted!");
            
            await CompleteReconnectionAsync(detectedInstruments, ports);

            return;
        }

        _appLogger.Debug("Detection succeed. Left hearing aid detected: {LeftHiDetected}, right hearing aid detected: {RightHiDetected}",
            detectedInstruments.Left != null, detectedInstruments.Right != null);

        cancellationToken.ThrowIfCancellationRequested();

        // When either side is missing, the strategy is asked to disconnect what was not detected
        // among the ports. The flow then still tries to connect any side that was found.
        if(detectedInstruments.Left is null || detectedInstruments.Right is null)
        {
            await CompleteReconnectionAsync(detectedInstruments, ports);
        }

        // Connection proceeds when at least one detected side is not already connected according
        // to the session state.
        if (IsConnectionPossible(detectedInstruments))
        {
            await ConnectToInstrumentsAsync(detectedInstruments, cancellationToken);
            _appLogger.LogOperationEnded();
            return;
        }

        _appLogger.Debug("Connection is not possible. All detected hearing instruments are already connected.");
        _appLogger.LogOperationEnded();
    }

    private async Task ConnectToInstrumentsAsync(InstrumentsGroup connectableInstruments, CancellationToken cancellationToken)
    {
        // The merged group fills gaps with already connected or cached instruments, so validation
        // and selection see both sides when possible.
        var mergedGroup = await MergeWithSessionAndCachedInstrumentGroupAsync(connectableInstruments);

        if(ValidateBrandAndGeneration(mergedGroup))
        {
            // Only the detected ports are marked Connecting, while the whole merged group is
            // selected in the session.
            await UpdateConnectingStateAsync(connectableInstruments.GetHiPorts(), ConnectingProgress.Connecting);
            await SaveAndSelectInstrumentsAsync(mergedGroup);
            // The pairing manager receives only the detected group, not the merged one.
            await _pairingManager.ReconnectHearingInstrumentsAsync(connectableInstruments, cancellationToken);
        }
        else
        {
            _appLogger.Debug("Connection is not possible. All detected hearing instruments are not compatible with the app.");
        }            
    }

    private async Task UpdateReconnectedInstrumentsAsync(InstrumentsGroup connectableInstruments, CancellationToken cancellationToken)
    {
        var mergedGroup = await MergeWithSessionAndCachedInstrumentGroupAsync(connectableInstruments);

        if (ValidateBrandAndGeneration(mergedGroup))
        {
            await UpdateConnectingStateAsync(connectableInstruments.GetHiPorts(), ConnectingProgress.Connecting);
            await SaveAndSelectInstrumentsAsync(mergedGroup);
            // Instruments already reconnected by the strategy are only marked as reconnected; no
            // pairing manager reconnection runs for them.
            await _reconnectionStrategy.SetReconnectedStateAsync(connectableInstruments, cancellationToken);
        }
        else
        {
            _appLogger.Debug("Connection is not possible. All saved hearing instruments are not compatible with the app.");
        }
    }

    private Task SaveAndSelectInstrumentsAsync(InstrumentsGroup instruments)
    {
        return _pairingManager.SelectHearingInstrumentsAsync(instruments);
    }

    private Task<InstrumentsGroup?> DetectInstrumentsAsync(
        string[] bleConnectedDevicesPorts,
        CancellationToken cancellationToken)
    {
         // Detection goes through the same progress wrapper, so detected ports also show Detecting
         // and DetectingLongRunning.
         return ExecuteWithConnectingStateChangeAsync(
            () => _reconnectionStrategy.DetectInstrumentsAsync(bleConnectedDevicesPorts, cancellationToken),
            bleConnectedDevicesPorts,
            cancellationToken);
    }

    private async Task<T?> ExecuteWithConnectingStateChangeAsync<T>(
        Func<Task<T?>> work,
        string[] ports,
        CancellationToken cancellationToken)
    {
        await UpdateConnectingStateAsync(ports, ConnectingProgress.Detecting);

        // The delay observes the token, so cancellation ends it early. WhenAny then returns it,
        // and the throw below fires before the work result is awaited.
        var delayTask = Task.Delay(_detectionExtendedDelay, cancellationToken);
        var workTask = work();

        var completedTask = await Task.WhenAny(workTask, delayTask);

        // Both tasks can finish close together, so the work's own completion is checked before the
        // long-running state is reported.
        if (completedTask == delayTask && !workTask.IsCompleted)
        {
            await UpdateConnectingStateAsync(ports, ConnectingProgress.DetectingLongRunning);
        }

        cancellationToken.ThrowIfCancellationRequested();
        // Awaiting the work task here surfaces its result or its exception to the caller.
        return await workTask;
    }

    private async Task<IHearingInstrument[]> GetReconnectableInstruments(string[] ports)
    {
        _appLogger.LogOperationStarted();

        var (instrumentsGroup, knownPorts) = await _reconnectionStrategy
            .GetCachedInstrumentsGroupAndKnownPortsAsync(ports);

        // For example, a cached group with left on port P1 and right on P2, and known ports [P1],
        // yields only the left instrument.
        var connectableInstruments = instrumentsGroup.GetHearingInstruments()
            .Where(i => knownPorts.Contains(i.Port))
            .ToArray();

        _appLogger.Debug("ConnectableInstruments: {ports}", connectableInstruments.Select(i => i.Port).ToArray());

        _appLogger.LogOperationEnded();

        return connectableInstruments;
    }

    private Task UpdateConnectingStateAsync(string[] ports, ConnectingProgress progress)
    {
        return _reconnectionStrategy.SetConnectingStateAsync(ports, progress);
    }

    /// <summary>
    /// Hands the detected group, which may be null, and the attempted ports to the strategy for
    /// disconnecting whatever was not reconnected.
    /// </summary>
    private Task CompleteReconnectionAsync(InstrumentsGroup? detectedInstrumentGroup, string[] bleConnectedDevicesPorts)
    {
        return _reconnectionStrategy
            .DisconnectNotReconnectedInstrumentsAsync(detectedInstrumentGroup, bleConnectedDevicesPorts);
    }

    private async Task<InstrumentsGroup> MergeWithSessionAndCachedInstrumentGroupAsync(
        InstrumentsGroup detectedInstruments)
    {
        // Per side, the priority is an instrument currently connected in the session, then the
        // detected one, then the cached one. For example, left connected in session and right only
        // cached gives the session left and the cached right.
        var sessionLeft = _sessionStateTracker.CurrentState.LeftConnectionStatus.Is<ConnectedStatus>()
            ? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Left : null;

        var sessionRight = _sessionStateTracker.CurrentState.RightConnectionStatus.Is<ConnectedStatus>()
            ? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Right : null;

        var cachedInstrumentsGroup = await _pairingManager.LoadSessionFromCacheAsync();

        sessionLeft ??= detectedInstruments.Left ?? cachedInstrumentsGroup?.Left;
        sessionRight ??= detectedInstruments.Right ?? cachedInstrumentsGroup?.Right;

        var result = new InstrumentsGroup(sessionLeft, sessionRight);

        return result;
    }

    private bool IsConnectionPossible(InstrumentsGroup detectedInstruments)
    {
        var state = _sessionStateTracker.CurrentState;
        // A detected side counts as missing only when the session state does not report its port
        // as connected.
        var isLeftMissing = detectedInstruments.Left is not null
            && !state.IsHearingInstrumentConnected(detectedInstruments.Left.Port);

        var isRightMissing = detectedInstruments.Right is not null
            && !state.IsHearingInstrumentConnected(detectedInstruments.Right.Port);

        return isLeftMissing || isRightMissing;
    }

    private bool ValidateBrandAndGeneration(InstrumentsGroup discoveredHis)
    {
        // Both validators must accept the group. Otherwise unpairing is started and the caller
        // skips selection and connection.
        if (_brandValidator.IsValid(discoveredHis) && _generationValidator.IsValid(discoveredHis))
            return true;

        _pairingManager.UnpairHearingInstrumentsAsync();
        _appLogger.Debug("Detected hearing instruments are not supported!");

        return false;
    }
}
