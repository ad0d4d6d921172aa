/*
 * Works out the next programming state of one instrument side from its latest connection report
 * and its previous state, without storing anything. GetHiState runs an ordered chain of checks,
 * and the first check that matches wins. The chain covers a missing report, a session that does
 * not own the medium connection, a changed speaker module, an ongoing disconnect, and transitions
 * for each status. It then falls back to error and disconnect handling, or keeps the previous
 * state. Callers pass each result back in as initState on the next call, so the previous state
 * drives every transition.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

public static class InstrumentProgrammingStateManagerUtils
{
    /// <summary>
    /// The early returns set the priority. A session that does not own the medium connection keeps
    /// initState whatever the report says. A changed speaker module gives Error even when the
    /// report is Connected.
    /// </summary>
    public static HearingInstrumentProgrammingState GetHiState(ConnectInfo? connectInfo, bool sessionOwnsMediumConnection, HearingInstrumentProgrammingState initState, bool isConnectCompleted,
        bool smartSpeakerModuleChanged)
    {
        if (connectInfo == null)
        {
            return GetProgramingStateWhenConnectInfoIsNull(initState);
        }

        if (sessionOwnsMediumConnection == false)
        {
            return initState;
        }

        if (smartSpeakerModuleChanged)
        {
            return HearingInstrumentProgrammingState.Error;
        }

        // While disconnecting, a report that is still Connected and has no ErrorInfo keeps the
        // side in Disconnecting, so the Connected transitions below do not apply. Any status other
        // than Connected or Error falls through to the general switch.
        if (initState == HearingInstrumentProgrammingState.Disconnecting)
        {
            switch (connectInfo.ConnectionStatus)
            {
                case InstrumentConnectionStatus.Connected:
                    if (connectInfo.ErrorInfo is null)
                    {
                        return HearingInstrumentProgrammingState.Disconnecting;
                    }

                    return HearingInstrumentProgrammingState.Error;
                case InstrumentConnectionStatus.Error:
                    return HearingInstrumentProgrammingState.Error;
            }
        }

        switch (connectInfo.ConnectionStatus)
        {
            case InstrumentConnectionStatus.Connecting:
                return HearingInstrumentProgrammingState.HiConnecting;

            // Before isConnectCompleted is set, a Connected report skips this case and reaches the
            // fallbacks below, which leave initState unchanged.
            case InstrumentConnectionStatus.Connected when isConnectCompleted:
                // A side coming from connecting, a failed connect, not connected or absent goes
                // straight to Connected and skips the upload and sync checks.
                switch (initState)
                {
                    case HearingInstrumentProgrammingState.HiConnecting:
                    case HearingInstrumentProgrammingState.ErrorConnect:
                    case HearingInstrumentProgrammingState.NotConnected:
                    case HearingInstrumentProgrammingState.NotPresent:

                        return HearingInstrumentProgrammingState.Connected;
                }

                if (initState == HearingInstrumentProgrammingState.Connected)
                {
                    // From Connected, a flush that is pending or running means an upload to the
                    // fitting system is underway.
                    var isUploading = IsFlushInProgress(connectInfo.FlushStatus);
                    if (isUploading)
                    {
                        return HearingInstrumentProgrammingState.FittingSystemUpload;
                    }
                }

                // upload done while is not connected
                if (connectInfo.PersistenceStatus == InstrumentPersistenceStatus.InSync
                    && initState == HearingInstrumentProgrammingState.FittingSystemUpload)
                {
                    return HearingInstrumentProgrammingState.Synced;
                }

                // For example, Synced with an OutOfSync report and no pending or running flush
                // goes back to Connected, so a later flush can show as an upload again.
                if (connectInfo.PersistenceStatus == InstrumentPersistenceStatus.OutOfSync
                    && IsFlushInProgress(connectInfo.FlushStatus) == false
                    && initState == HearingInstrumentProgrammingState.Synced)
                {
                    return HearingInstrumentProgrammingState.Connected;
                }

                // When no transition matches, the shared checks below run. None of them match a
                // Connected report, so the side keeps initState.
                break;
        }

        // An Error report is split by the previous state: Connected or Synced gives Error, while
        // HiConnecting, ErrorConnect, Disconnecting or NotPresent gives ErrorConnect at the next
        // check. NotConnected stays NotConnected.
        if (IsError(connectInfo, initState))
        {
            return HearingInstrumentProgrammingState.Error;
        }

        if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.Error
            && initState != HearingInstrumentProgrammingState.NotConnected)
        {
            return HearingInstrumentProgrammingState.ErrorConnect;
        }

        // A side already in Error keeps Error after a disconnect, so the failure stays visible
        // instead of being replaced by NotConnected.
        if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.Disconnected
            && initState != HearingInstrumentProgrammingState.Error)
        {
            return HearingInstrumentProgrammingState.NotConnected;
        }

        return initState;

        static bool IsFlushInProgress(InstrumentFlushStatus flushStatus)
        {
            return flushStatus is InstrumentFlushStatus.Pending or InstrumentFlushStatus.InProgress;
        }
    }

    /// <summary>
    /// A missing report turns a side that was connecting or had failed to connect into NotPresent.
    /// Every other previous state becomes NotConnected.
    /// </summary>
    private static HearingInstrumentProgrammingState GetProgramingStateWhenConnectInfoIsNull(HearingInstrumentProgrammingState initState)
    {
        return initState switch
        {
            HearingInstrumentProgrammingState.HiConnecting or HearingInstrumentProgrammingState.ErrorConnect =>
                HearingInstrumentProgrammingState.NotPresent,
            _ => HearingInstrumentProgrammingState.NotConnected
        };
    }

    /// <summary>
    /// True only for an Error report on a side whose previous state is not one of the connect or
    /// disconnect phases listed. Those phases are left to the ErrorConnect and NotConnected
    /// handling in GetHiState.
    /// </summary>
    private static bool IsError(ConnectInfo connectInfo, HearingInstrumentProgrammingState initState)
    {
        return connectInfo.ConnectionStatus == InstrumentConnectionStatus.Error
               && initState is not HearingInstrumentProgrammingState.HiConnecting
               && initState is not HearingInstrumentProgrammingState.ErrorConnect
               && initState is not HearingInstrumentProgrammingState.NotConnected
               && initState is not HearingInstrumentProgrammingState.Disconnecting
               && initState is not HearingInstrumentProgrammingState.NotPresent;
    }
}
