/*
 * Bonds a session's not-yet-bonded hearing instruments as a coordinated set. It bonds the first
 * pending port, then waits until bonded events have reported every pending port. When the caller
 * cancels or a timeout passes first, it falls back to bonding each remaining port explicitly. The
 * pending ports live in the _instrumentsToBond field: ExecuteAsync fills it, the event handler
 * shrinks it and the fallback reads it, so all three work on the same list within one execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.MpHal.HIConnectionManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

public sealed class BondCoordinatedSetCommand : IBondCoordinatedSetCommand
{
    /// <summary>
    /// Seconds to wait for bonded events before the explicit fallback starts.
    /// </summary>
    private const int CoordinatedSetBondingTimeout = 10;

    private readonly IHIConnectionManager _connectionManager;
    private readonly IConnectionMonitor _connectionMonitor;
    private readonly IAppLogger<BondCoordinatedSetCommand> _logger;
    
    /// <summary>
    /// Ports still waiting for a bonded event. Each ExecuteAsync call replaces this list.
    /// </summary>
    private List<string> _instrumentsToBond;

    public BondCoordinatedSetCommand(
        IHIConnectionManager connectionManager,
        IConnectionMonitor connectionMonitor,
        IAppLogger<BondCoordinatedSetCommand> logger)
    {
        _connectionManager = connectionManager;
        _connectionMonitor = connectionMonitor;
        _logger = logger;
        _instrumentsToBond = [];
    }
    
    public CommandPriority Priority => CommandPriority.High;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        _instrumentsToBond = await GetInstrumentsToBond(currentSessionState);

        if (_instrumentsToBond.Count == 0)
        {
            _logger.Information("No HIs suitable for bonding");
            return Unit.Default;
        }

        // Completes with true once every port is confirmed, either by events or by the fallback
        // finishing. If the fallback throws, that exception faults the source instead, and
        // awaiting it rethrows the exception.
        var tcs = new TaskCompletionSource<bool>();
        // The subscription is made before any bonding starts, so a bonded event raised during the
        // first call is not missed. It is disposed when the method leaves this block.
        using (_ = _connectionMonitor
                 .Where(x => x is HiBondedEvent)
                 .Subscribe(ev =>
                 {
                     OnHearingInstrumentBonded(ev.Port, tcs);
                 }))
        {
            try
            {
                // Only the first port is bonded here; the rest are left to bonded events or to the
                // fallback. Example: with A and B pending, A is bonded, then events for A and B
                // empty the list and complete the wait.
                await BondHiAsync(currentSessionState.SessionId, _instrumentsToBond[0], token);

                // The linked token fires when the caller cancels or after 10 seconds, whichever
                // comes first.
                using var ct = CancellationTokenSource.CreateLinkedTokenSource(token,
                    new CancellationTokenSource(TimeSpan.FromSeconds(CoordinatedSetBondingTimeout)).Token);
                // The registered callback does not cancel the wait; it starts the explicit
                // fallback, whose outcome settles the completion source. If all events arrive
                // first, the registration is disposed before it can fire, so the fallback never
                // runs.
                await using (ct.Token.Register(async () => await TryExplicitBonding(currentSessionState.SessionId, tcs), useSynchronizationContext: false))
                {
                    await tcs.Task;
                }
            }
            
            catch (OperationCanceledException)
            {
                // Cancellation raised by the first bonding step, or carried through the completion
                // source, is logged here and rethrown.
                _logger.Warning("sessionId: {SessionId}; infoMessage: Bonding to coordinated set failed.", currentSessionState.SessionId);
                throw;
            }
        }

        return Unit.Default;
    }

    /// <summary>
    /// Bonds every still-pending port one after another. It loops over a snapshot, so bonded events
    /// that remove ports meanwhile do not disturb the loop. Errors are caught: success completes
    /// the source with true and any exception faults it. The TrySet calls leave an already
    /// completed source untouched.
    /// </summary>
    private async Task TryExplicitBonding(string sessionId, TaskCompletionSource<bool> completionSource)
    {
        try
        {
            var hiPorts = _instrumentsToBond.ToArray();
            foreach (var hearingInstrument in hiPorts)
            {
                await _connectionManager.PerformBondingAsync(sessionId, hearingInstrument);
            }
            completionSource.TrySetResult(true);
        }
        catch (Exception ex)
        {
            _logger.Warning("sessionId: {sessionId}; infoMessage: Explicit Bonding of second HI in coordinated set failed.", sessionId);
            completionSource.TrySetException(ex);
        }
    }

    /// <summary>
    /// Removing a port that is not in the list does nothing, so events for other or repeated ports
    /// are harmless. The source completes only when the last pending port is removed.
    /// </summary>
    private void OnHearingInstrumentBonded(string? port, TaskCompletionSource<bool> tcs)
    {
        _instrumentsToBond.Remove(port!);
        if (_instrumentsToBond.Count == 0)
        {
            tcs.TrySetResult(true);
        }
    }

    private async Task BondHiAsync(string sessionId, string port, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        await _connectionManager.PerformBondingAsync(sessionId, port);
    }

    /// <summary>
    /// Keeps the selected session ports that the connection manager does not already list as
    /// bonded. Example: selected L and R with L bonded gives just R. If both are bonded the list is
    /// empty, which ExecuteAsync treats as nothing to do.
    /// </summary>
    private async Task<List<string>> GetInstrumentsToBond(ISessionState session)
    {
        var bondedDevices = (await _connectionManager.GetMediumBondedDevicesAsync(session.SessionId)).Select(x => x.Port).ToList();
        return session.SelectedHearingInstruments.GetHiPorts().Where(x => !bondedDevices.Contains(x)).ToList();
    }
}
