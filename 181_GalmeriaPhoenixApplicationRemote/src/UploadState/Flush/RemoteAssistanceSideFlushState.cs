/*
 * Flush state of one instrument side, where a null status means disconnected. Callers branch on it
 * only through RunActionForSideFlushState.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState.Flush;

public sealed class RemoteAssistanceSideFlushState
{
    /// <summary>
    /// A single shared instance stands for every disconnected side; the constructor is private, so
    /// ConnectedSide creates the only other instances.
    /// </summary>
    private static readonly RemoteAssistanceSideFlushState DisconnectedState = new(null);
    private readonly InstrumentFlushStatus? flushStatus;

    private RemoteAssistanceSideFlushState(InstrumentFlushStatus? flushStatus)
    {
        this.flushStatus = flushStatus;
    }

    public static RemoteAssistanceSideFlushState DisconnectedSide()
    {
        return DisconnectedState;
    }

    public static RemoteAssistanceSideFlushState ConnectedSide(
        InstrumentFlushStatus flushStatus)
    {
        return new RemoteAssistanceSideFlushState(flushStatus);
    }

    public T RunActionForSideFlushState<T>(
        Func<T> runActionIfSideDisconnected,
        Func<InstrumentFlushStatus, T> runActionIfSideConnected)
    {
        return flushStatus is not null
            ? runActionIfSideConnected(flushStatus.Value)
            : runActionIfSideDisconnected();
    }

    public override string ToString()
    {
        // For a disconnected side the null status interpolates as empty, giving "FlushStatus=".
        return $"FlushStatus={flushStatus}";
    }
}
