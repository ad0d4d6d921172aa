/*
 * Outgoing and Incoming are aliases of Sent and Received with identical values.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum TextMessageDirection
{
    Sent,
    Received,
    Outgoing = Sent,
    Incoming = Received
}
