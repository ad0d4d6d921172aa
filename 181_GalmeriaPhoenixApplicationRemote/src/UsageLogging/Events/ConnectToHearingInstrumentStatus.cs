/*
 * Hearing instrument connection statuses reported to usage logging.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum ConnectToHearingInstrumentStatus
{
    ConnectStarted,
    Connected,
    ConnectionLost,
    Disconnected
}
