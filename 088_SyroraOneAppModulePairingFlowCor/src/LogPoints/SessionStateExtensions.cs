/*
 * Maps each side's connection status to a log status: connected gives Success, and any other
 * non-null status gives Failed. A null status is Failed only if the opposite side's selected
 * instrument reports a companion; otherwise it is None.
 */
using HiStatus = Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

public static class SessionStateExtensions
{
    public static GodzillaHiStatus GetRightGodzillaConnectionStatus(this ISessionState sessionState)
    {
        // Example: a null right status with a left instrument whose HasCompanion is true gives
        // Failed. A missing left instrument, or one without a companion, gives None.
        return sessionState.RightConnectionStatus switch
        {
            HiStatus.ConnectedStatus => GodzillaHiStatus.Success,
            null => sessionState.SelectedHearingInstruments.Left?.HasCompanion() == true
                ? GodzillaHiStatus.Failed
                : GodzillaHiStatus.None,
            _ => GodzillaHiStatus.Failed
        };
    }

    public static GodzillaHiStatus GetLeftGodzillaConnectionStatus(this ISessionState sessionState)
    {
        return sessionState.LeftConnectionStatus switch
        {
            HiStatus.ConnectedStatus => GodzillaHiStatus.Success,
            null => sessionState.SelectedHearingInstruments.Right?.HasCompanion() == true
                ? GodzillaHiStatus.Failed
                : GodzillaHiStatus.None,
            _ => GodzillaHiStatus.Failed
        };
    }
}
