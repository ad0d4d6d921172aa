/*
 * Event payload reporting whether the remote assistance connection is currently usable, as the
 * boolean IsConnectionOk.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus
{
    public class RemoteAssistanceIsConnectionOkChangedEvent : PhoenixEvent<RemoteAssistanceIsConnectionOkChangedEvent>
    {
        public bool IsConnectionOk { get; set; }
    }
}
