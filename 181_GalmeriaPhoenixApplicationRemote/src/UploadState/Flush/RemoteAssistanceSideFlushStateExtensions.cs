/*
 * Maps a side's new connection info to its next flush state. A connected side becomes
 * DisconnectedSide unless connectInfo says Connected, in which case it takes
 * connectInfo.FlushStatus. A side that is already disconnected returns DisconnectedSide whatever
 * connectInfo says.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState.Flush;

internal static class RemoteAssistanceSideFlushStateExtensions
{
    public static RemoteAssistanceSideFlushState OnConnectionStateChanged(
        this RemoteAssistanceSideFlushState flushState, ConnectInfo connectInfo)
    {
        return flushState.RunActionForSideFlushState(
            RemoteAssistanceSideFlushState.DisconnectedSide,
            _=> connectInfo.ConnectionStatus != InstrumentConnectionStatus.Connected
                ? RemoteAssistanceSideFlushState.DisconnectedSide()
                : RemoteAssistanceSideFlushState.ConnectedSide(connectInfo.FlushStatus));
    }
}
