/*
 * Bonds the session's selected left and right hearing instruments that are not yet connected, by
 * asking the connection manager to bond each one's port. ExecuteAsync first builds the candidate
 * list from session state, then runs the bonding step over each candidate through ForEachAsync,
 * and returns Unit once that finishes.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.MpHal.HIConnectionManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

internal sealed class BondCommand : IBondCommand
{
    private readonly IHIConnectionManager _connectionManager;

    public BondCommand(IHIConnectionManager hiConnectionManager)
    {
        _connectionManager = hiConnectionManager;
    }

    public CommandPriority Priority => CommandPriority.High;

    /// <summary>
    /// With no selected, unconnected instrument the candidate list is empty and nothing is bonded.
    /// </summary>
    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var instrumentsToBond = GetInstrumentsAvailableToBonding(currentSessionState);
        
        await instrumentsToBond.ForEachAsync(hearingInstrument => BondHiAsync(currentSessionState.SessionId, hearingInstrument, token));
        
        return Unit.Default;
    }

    /// <summary>
    /// Cancellation is checked only before bonding starts. PerformBondingAsync receives no token,
    /// so the token does not interrupt a call that is already under way.
    /// </summary>
    private async Task BondHiAsync(string sessionId, IHearingInstrument hearingInstrument, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();

        await _connectionManager.PerformBondingAsync(sessionId, hearingInstrument.Port);
    }

    /// <summary>
    /// Left is checked before right, so the result holds at most two entries in that order. A side
    /// is skipped when nothing is selected there or its status is ConnectedStatus. Any other status
    /// value makes that side a candidate.
    /// </summary>
    private static IEnumerable<IHearingInstrument> GetInstrumentsAvailableToBonding(ISessionState session)
    {
        var availableInstruments = new List<IHearingInstrument>();

        var leftHi = session.SelectedHearingInstruments.Left;
        if (leftHi is not null && session.LeftConnectionStatus is not Hal.Session.Contracts.SessionState.HiStatus.ConnectedStatus)
        {
            availableInstruments.Add(leftHi);
        }

        var rightHi = session.SelectedHearingInstruments.Right;
        if (rightHi is not null && session.RightConnectionStatus is not Hal.Session.Contracts.SessionState.HiStatus.ConnectedStatus)
        {
            availableInstruments.Add(rightHi);
        }

        return availableInstruments;
    }
}
