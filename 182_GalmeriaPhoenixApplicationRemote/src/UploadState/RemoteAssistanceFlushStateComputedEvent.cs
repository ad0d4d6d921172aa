/*
 * Payload-free event signalling that the remote assistance flush state has been computed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState
{
    public class RemoteAssistanceFlushStateComputedEvent : PhoenixEvent<RemoteAssistanceFlushStateComputedEvent>
    {
    }
}
