using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Wrapper;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

/// <summary>
/// Base class for reconnection strategies in the Wrapper layer
/// </summary>
public abstract class ReconnectionStrategyBase : IReconnectionStrategy
{
    private readonly IHiCommandExecutor _commandExecutor;
    protected readonly IPairingManager _pairingManager;
    private readonly IAppLogger _appLogger;
    protected readonly ISessionStateTracker _sessionStateTracker;
    protected readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReconnectionStrategyBase"/> class.
    /// </summary>
    /// <param name="executor">The HAL command executor.</param>
    /// <param name="pairingManager">The pairing manager instance.</param>
    /// <param name="appLogger">The application logger instance.</param>
    /// <param name="sessionStateTracker">The session state tracker instance.</param>
    /// <param name="performanceMeasurementService">The performance measurement service instance.</param>
    protected ReconnectionStrategyBase(
        IHiCommandExecutor executor,
        IPairingManager pairingManager,
        IAppLogger appLogger,
        ISessionStateTracker sessionStateTracker,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _commandExecutor = executor;
        _appLogger = appLogger;
        _pairingManager = pairingManager;
        _sessionStateTracker = sessionStateTracker;
        _performanceMeasurementService = performanceMeasurementService;
    }

    /// <summary>
    /// Detects the hearing instruments on the given BLE-connected ports.
    /// </summary>
    /// <param name="bleConnectedDevicesPorts">The ports that are currently BLE connected.</param>
    /// <param name="cancellationToken">Cancellation token for the operation</param>
    /// <returns>The detected instrument group, or null if none was detected.</returns>
    public abstract Task<InstrumentsGroup?> DetectInstrumentsAsync(string[] bleConnectedDevicesPorts, CancellationToken cancellationToken);

    /// <summary>
    /// Disconnects hearing instruments that were not successfully reconnected.
    /// </summary>
    /// <param name="detectedInstrumentGroup">The results of the reconnection attempt.</param>
    /// <param name="bleConnectedDevicesPorts">The array of port strings that are currently connected via BLE.</param>
    public async Task DisconnectNotReconnectedInstrumentsAsync(
        InstrumentsGroup? detectedInstrumentGroup,
        string[] bleConnectedDevicesPorts)
    {
        var cachedInstrumentsGroup = await _pairingManager.LoadSessionFromCacheAsync();
        var knownPorts = GetKnownPorts(bleConnectedDevicesPorts, cachedInstrumentsGroup);

        // Nothing the cache knows is BLE connected, so no state is changed; an empty known set is
        // not read as "disconnect everything".
        if (knownPorts.Length == 0)
        {
            return;
        }

        // A null group or a null port list both mean nothing was detected, and every known port is
        // marked disconnected.
        var detectedPorts = detectedInstrumentGroup?.GetHiPorts();
        if (detectedPorts == null)
        {
            // No instruments were detected, disconnect all ports
            _ = SetDisconnectedStateAsync(knownPorts);
            return;
        }

        // Find ports that weren't successfully reconnected
        var portsToDisconnect = knownPorts
            .Except(detectedPorts)
            .ToArray();

        // Also discarded. When every known port was detected the array is empty and no command is
        // issued.
        _ = SetDisconnectedStateAsync(portsToDisconnect);
    }

    /// <summary>
    /// Performs direct detection on BLE-connected devices by asking the instruments for their hearing aid info.
    /// </summary>
    /// <param name="knownPorts">Ports to detect (BLE-connected or already known)</param>
    /// <param name="cancellationToken">Cancellation token for the operation</param>
    /// <returns>Detection payload from the instruments, or null if none responded with hearing aid info.</returns>
    protected async Task<IEnumerable<InstrumentsGroup>?> DirectDetectAsync(string[] knownPorts, CancellationToken cancellationToken)
    {
        var directDetectParams = new DirectDetectCommandParameters(knownPorts);
        var result = await _commandExecutor.ExecuteAsync<IDirectDetectCommand, DirectDetectCommandParameters, IEnumerable<InstrumentsGroup>>(directDetectParams, cancellationToken);
        return result.Result;
    }

    /// <summary>
    /// Tries to merge multiple detection results communicated from both ears into one InstrumentsGroup object.
    /// </summary>
    /// <param name="detectedInstrumentGroups">Detected instrument groups/pairs from separate ear sources</param>
    /// <param name="cachedInstrumentsGroup">Cached instrument group/pair</param>
    /// <returns>The updated detected instrument groups</returns>
    protected IEnumerable<InstrumentsGroup> TryMergeMultipleDetectedGroups(IEnumerable<InstrumentsGroup> detectedInstrumentGroups, InstrumentsGroup? cachedInstrumentsGroup)
    {
        var detectedInstrumentGroupsList = detectedInstrumentGroups.ToList();
        // Merging applies only to exactly two groups, one per ear, and only when a cached pairing
        // exists to choose companions; any other count is returned unchanged as a list.
        if (detectedInstrumentGroupsList.Count != 2 || cachedInstrumentsGroup == null)
        {
            return detectedInstrumentGroupsList;
        }

        // Null groups give an empty list, so a missing ear's result yields no instruments rather
        // than throwing.
        var hearingInstruments = detectedInstrumentGroupsList
            .Select(grp => grp?.GetHearingInstruments() ?? new List<IHearingInstrument>())
            .SelectMany(hi => hi)
            .ToList();

        // The cached left's serial is what the right ear is matched against, and the cached
        // right's serial is what the left ear is matched against; the names follow that crossing,
        // not a typo.
        var cachedCompanionOfRight = cachedInstrumentsGroup?.Left?.GetSerialNumber();
        var cachedCompanionOfLeft = cachedInstrumentsGroup?.Right?.GetSerialNumber();

        // Prefer the right instrument whose serial matches the cached pair, otherwise take the
        // first right instrument found. Either side may stay null if no instrument of that side
        // was reported.
        var right = hearingInstruments.Find(x => x.Side == Side.Right && x.GetSerialNumber() == cachedCompanionOfRight)
                    ?? hearingInstruments.Find(x => x.Side == Side.Right);
        var left = hearingInstruments.Find(x => x.Side == Side.Left && x.GetSerialNumber() == cachedCompanionOfLeft)
                   ?? hearingInstruments.Find(x => x.Side == Side.Left);

        // Two groups always collapse into one; the constructor takes right first, then left.
        return [new InstrumentsGroup(right, left)];
    }

    /// <summary>
    /// Sets the disconnected state for the specified ports.
    /// </summary>
    /// <param name="ports">The array of port strings to set as disconnected.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    private Task SetDisconnectedStateAsync(string[] ports)
    {
        // One state-changing command per port, issued through ForEachParallelAsync; an empty array
        // issues none.
        return ports.ForEachParallelAsync(port => _commandExecutor.ExecuteStateChangingCommand<ISetDisconnectStateCommand, string>(port));
    }

    /// <summary>
    /// Sets the connecting state for the specified ports.
    /// </summary>
    /// <param name="knownPorts">The array of port strings to set as connecting.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public Task SetConnectingStateAsync(string[] knownPorts, ConnectingProgress progress = ConnectingProgress.Automatic)
    {
         var parameters = new ConnectingStateCommandParameters(knownPorts, progress);
        return _commandExecutor.ExecuteStateChangingCommand<IConnectingStateCommand, ConnectingStateCommandParameters>(parameters);
    }

    /// <summary>
    /// Loads the cached instrument group and determines which ports to use for reconnection.
    /// </summary>
    /// <param name="bleConnectedDevicesPorts">The ports that are currently BLE connected.</param>
    /// <returns>Tuple containing the cached instrument group and filtered ports to attempt.</returns>
    public async Task<(InstrumentsGroup?, string[])> GetCachedInstrumentsGroupAndKnownPortsAsync(string[] bleConnectedDevicesPorts)
    {
        var cachedInstrumentsGroup = await _pairingManager.LoadSessionFromCacheAsync();
        var knownPorts = GetKnownPorts(bleConnectedDevicesPorts, cachedInstrumentsGroup);

        // This branch only logs why each BLE port was skipped, then returns the same tuple as the
        // normal path.
        if (knownPorts.Length == 0)
        {
            foreach (var portString in bleConnectedDevicesPorts)
            {
                _appLogger.Debug("Skipping detect for port {port}. Is port connected: {IsHearingInstrumentConnected}", portString, _sessionStateTracker.CurrentState.IsHearingInstrumentConnected(portString));
            }
            return (cachedInstrumentsGroup, knownPorts);
        }

        return (cachedInstrumentsGroup, knownPorts);
    }

    /// <summary>
    /// Gets the ports to be used for reconnection based on cached instruments and BLE-connected ports.
    /// Implementations should filter BLE-connected ports to include only those present in the cached group.
    /// </summary>
    /// <param name="bleConnectedDevicesPorts">The ports that are currently BLE connected.</param>
    /// <param name="cachedInstrumentsGroup">The cached instrument group (may be null).</param>
    /// <returns>Array of port strings to attempt reconnection against.</returns>
    protected abstract string[] GetKnownPorts(string[] bleConnectedDevicesPorts, InstrumentsGroup? cachedInstrumentsGroup);

    /// <summary>
    /// Attempts to reconnect to hearing instruments using the provided detection result.
    /// </summary>
    /// <param name="instruments">The instruments to reconnect against.</param>
    /// <param name="protocol">Optional protocol to use for reconnection.</param>
    /// <param name="cancellationToken">Token to cancel the reconnection operation.</param>
    public async Task<ReconnectionResult[]?> TryReconnectAsync(
        IHearingInstrument[] instruments,
        HearingAidProtocol? protocol,
        CancellationToken cancellationToken)
    {
        // The measurement step is recorded only when the service returns a measurement; a null
        // result skips it.
        _performanceMeasurementService.StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)?.RecordStep(
            "Reconnecting hearing instruments",
            SensorExecutionMode.Sequential);

        var result = await _commandExecutor.ExecuteAsync<IReconnectCommand, ReconnectCommandParameters, ReconnectionResult[]>(
            new ReconnectCommandParameters(instruments, protocol),
            cancellationToken);

        // Any non-success result, or success with a null payload, is reported to the caller as
        // null rather than as an empty array.
        if (result is { ResultType: ResultType.Success, Result: not null })
        {
            return result.Result;
        }
        return null;
    }

    /// <summary>
    /// Sets the state of hearing instruments to connected based on reconnection results.
    /// </summary>
    /// <param name="instruments">The hearing instruments to set as reconnected.</param>
    /// <param name="cancellationToken">Token to cancel the state change operation.</param>
    /// <returns>Task representing the asynchronous operation.</returns>
    public Task SetReconnectedStateAsync(InstrumentsGroup instruments, CancellationToken cancellationToken)
    {
        return _commandExecutor.ExecuteStateChangingCommand<ISetReconnectedStateCommand, ReconnectedStateCommandParameters>(
            new ReconnectedStateCommandParameters(instruments),
            cancellationToken);
    }
}
