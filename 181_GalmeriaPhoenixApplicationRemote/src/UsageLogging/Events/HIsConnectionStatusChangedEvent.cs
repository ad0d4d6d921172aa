/*
 * Usage-logging event carrying the connection status of both hearing instruments at once, as a
 * left and right pair of strings.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public sealed class HIsConnectionStatusChangedEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "20.2")]
    public Sideable<string> SideStatuses { get; }

    public HIsConnectionStatusChangedEvent(Sideable<InstrumentConnectionStatusForLogging> sideStatuses)
    {
        // A fresh Sideable<string> is built rather than keeping the argument, so the event holds
        // only text computed here.
        SideStatuses = new Sideable<string>()
        {
            Left = sideStatuses.Left.ToString(),
            Right = sideStatuses.Right.ToString()
        };
    }


    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
