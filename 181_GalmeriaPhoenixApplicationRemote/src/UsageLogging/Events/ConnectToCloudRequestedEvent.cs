/*
 * Usage-logging event with no fields of its own that marks a requested cloud connect; apart from
 * its metadata it carries only the event version, so its occurrence is the whole message.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(
    Type = "Event",
    DataSensitivity = Sensitivity.Normal,
    Service = "Godzilla",
    Description = "Upload usage counter data to Godzilla")]
[AutoListedUsageLoggingEvent]
public sealed class ConnectToCloudRequestedEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
