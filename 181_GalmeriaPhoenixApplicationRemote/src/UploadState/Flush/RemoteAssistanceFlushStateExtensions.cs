/*
 * Updates and queries the overall flush state across instrument sides. OnConnectionStateChanged
 * pushes each side's new connection info into the per-side states. CanFlush and IsFlushInProgress
 * scan the sides through RunActionForFlushState, treating disconnected sides as neither flushing
 * nor ready.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState.Flush;

public static class RemoteAssistanceFlushStateExtensions
{
    public static RemoteAssistanceFlushState OnConnectionStateChanged(this RemoteAssistanceFlushState state, Sideable<ConnectInfo> connectionInfos)
    {
        // The first callback returns the state unchanged. Otherwise, if connectionInfos is not in
        // Connected status, the result is NotConnected(). In the remaining case each strict side
        // is updated in place and the same state object is returned.
        return state.RunActionForFlushState(
            () => state,
            sides =>
            {
                if (!connectionInfos.IsInStatus(InstrumentConnectionStatus.Connected))
                    return RemoteAssistanceFlushState.NotConnected();
                
                connectionInfos.StrictSides().ForEach(side =>
                {
                    var flushState = sides.Value(side);
                    var connectInfo = connectionInfos.Value(side);
                    sides.Assign(side, flushState.OnConnectionStateChanged(connectInfo));
                });
                
                return state;
            });
    }

    public static bool CanFlush(this RemoteAssistanceFlushState state)
    {
        // A flush may start only when no side is Flushing or RequestedAbortion and at least one
        // connected side is NotStarted. For example, left Flushing and right NotStarted gives
        // false.
        return !state.IsFlushInProgress() && state.RunActionForFlushState(
            () => false,
            sides=>sides.AsEnumerable().Any(
                side=>side.RunActionForSideFlushState(
                    () => false,
                    sideFlushState => sideFlushState == InstrumentFlushStatus.NotStarted)
            ));
    }
    
    public static bool IsFlushInProgress(this RemoteAssistanceFlushState state)
    {
        return state.RunActionForFlushState(
            () => false,
            sides=>sides.AsEnumerable().Any(
                side=>side.RunActionForSideFlushState(
                    () => false,
                    sideFlushStatus => IsFlushInProgress(sideFlushStatus))
            ));        
    }

    private static bool IsFlushInProgress(InstrumentFlushStatus flushStatus)
    {
        // RequestedAbortion counts as in progress, because the flush has not ended yet.
        return flushStatus is InstrumentFlushStatus.Flushing or InstrumentFlushStatus.RequestedAbortion;
    }
}
