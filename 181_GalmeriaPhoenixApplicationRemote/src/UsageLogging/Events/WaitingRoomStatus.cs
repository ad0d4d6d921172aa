/*
 * Waiting room events that are logged: entering, leaving, or starting a visit.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum WaitingRoomStatus
{
    Entered,
    Left,
    VisitStarted
}
