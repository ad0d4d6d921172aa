/*
 * Turns one side's session state into a HearingAidProcessIndicatorState. The side's selection is
 * checked first, then its connection status, and a private switch maps that status to InProgress,
 * Failed, Success or None.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using System;

namespace Syrora.OneApp.Module.PairingFlow.Core.Progress
{
    public static class HearingAidProcessIndicatorStateExtensions
    {
        /// <summary>
        /// Arms are tried in order. Connecting and an unfinished firmware update both mean
        /// InProgress, and Disconnected means Failed. The ConnectedStatus type pattern also matches
        /// derived types. Any other status falls through to None.
        /// </summary>
        static private HearingAidProcessIndicatorState GetHearingAidProcessIndicatorStateFromConnectionStatus(this ConnectionStatus connectionStatus) =>
            connectionStatus switch
            {
                { } when connectionStatus.IsStatusExactly<ConnectingStatus>() => HearingAidProcessIndicatorState.InProgress,
                { } when connectionStatus.IsStatusExactly<FwUpdateUnfinished>() => HearingAidProcessIndicatorState.InProgress,
                { } when connectionStatus.IsStatusExactly<DisconnectedStatus>() => HearingAidProcessIndicatorState.Failed,
                ConnectedStatus => HearingAidProcessIndicatorState.Success,
                _ => HearingAidProcessIndicatorState.None,
            };
        static public HearingAidProcessIndicatorState SetHearingAidProcessIndicatorStateBySide(this ISessionState sessionState, Side side)
        {
            var selectedDevices = sessionState.SelectedHearingInstruments;

            // A missing hearing instrument that counts as a companion on this side is reported as
            // Failed before its status is read.
            if (selectedDevices.IsHearingInstrumentNotPresentAndIsACompanion(side))
            {
                return HearingAidProcessIndicatorState.Failed;
            }

            var currentStatus = sessionState.GetStatusForSide(side);

            // No status yet for this side leaves the indicator at None.
            if (currentStatus is null)
            {
                return HearingAidProcessIndicatorState.None;
            }

            return GetHearingAidProcessIndicatorStateFromConnectionStatus(currentStatus);
        }
    }
}
