/*
 * Usage-logging event for one waiting-room step that ties the step to a single stay through a
 * correlation id and records which step it was: Entered, Left or VisitStarted, as the module uses
 * them.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public class WaitingRoomEvent : UsageLoggingEventBase
{
    public WaitingRoomEvent(Guid correlationId, WaitingRoomStatus waitingRoomStatus)
    {
        // Guid.ToString() uses the default 8-4-4-4-12 hyphenated hex form, 36 characters, so every
        // event of one stay carries identical id text.
        CorrelationId = correlationId.ToString();
        WaitingRoomStatus = waitingRoomStatus.ToString();
    }

    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public string CorrelationId { get; }

    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public string WaitingRoomStatus { get; }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
