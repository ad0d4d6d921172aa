/*
 * Hearing instrument connection states as recorded for usage logging, numbered zero to three.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging;

public enum InstrumentConnectionStatusForLogging
{
    Connected,
    Disconnected,
    Paired = 2,
    Unpaired = 3
}
