/*
 * Usage-logging event for a new cloud connection status; the constructor turns the status into its
 * string form, so the event holds only that text and a fixed event version.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public sealed class CloudStatusChangedEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "20.2")]
    public string Status { get; }

    public CloudStatusChangedEvent(AzureConnectionStatus status)
    {
        // Converted once; the get-only property never changes afterwards.
        Status = status.ToString();
    }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
