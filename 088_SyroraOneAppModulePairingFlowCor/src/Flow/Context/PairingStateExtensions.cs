/*
 * Maps a session's left and right connection statuses to a PairingResult. Both connected means
 * success, and one connected with the other disconnected is a one-sided success. A disconnected
 * side combined with a disconnected or null side fails. The selected instruments are consulted
 * only when one side is connected and the other has no status.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

using Lib.Hal.Session.Contracts.HearingInstrument;
using Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Lib.Hal.Session.Contracts.SessionState;
using Lib.Hal.Session.Contracts.SessionState.HiStatus;

public static class PairingStateExtensions
{
    /// <summary>
    /// With Left connected and Right status null, the result is OnlyLeftSuccess only if the
    /// selected Left reports a companion, otherwise Failed; the mirrored case works the same way
    /// for Right.
    /// </summary>
    public static PairingResult SetPairingState(this ISessionState sessionState)
    {
        // Arms are tried in order, so a firmware arm matches only when the other side is neither
        // connected, disconnected nor null. For example, (ConnectedStatus, FwUpdateUnfinished)
        // reaches the last firmware arm and yields UnfinishedUpdate. Any other status pair yields
        // None.
        return (sessionState.SelectedHearingInstruments,
                sessionState.LeftConnectionStatus,
                sessionState.RightConnectionStatus) switch
            {
                (_, ConnectedStatus, ConnectedStatus) => PairingResult.Success,
                (_, ConnectedStatus, DisconnectedStatus) => PairingResult.OnlyLeftSuccess,
                (_, DisconnectedStatus, ConnectedStatus) => PairingResult.OnlyRightSuccess,
                (_, DisconnectedStatus, DisconnectedStatus) => PairingResult.Failed,
                (_, DisconnectedStatus, null) => PairingResult.Failed,
                (_, null, DisconnectedStatus) => PairingResult.Failed,
                (_, ConnectedStatus, null) => sessionState.SelectedHearingInstruments is { Left: not null } &&
                                   sessionState.SelectedHearingInstruments.Left.HasCompanion()
                                       ? PairingResult.OnlyLeftSuccess
                                       : PairingResult.Failed,
                (_, null, ConnectedStatus) => sessionState.SelectedHearingInstruments is { Right: not null } &&
                                              sessionState.SelectedHearingInstruments.Right.HasCompanion()
                                                  ? PairingResult.OnlyRightSuccess
                                                  : PairingResult.Failed,
                (_, FwUpdateUnfinished, _) => PairingResult.UnfinishedUpdate,
                (_, _, FwUpdateUnfinished) => PairingResult.UnfinishedUpdate,
                var _ => PairingResult.None
            };
    }
}
