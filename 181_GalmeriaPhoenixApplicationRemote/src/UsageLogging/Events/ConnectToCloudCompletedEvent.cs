/*
 * Usage-logging event for the end of a cloud connect attempt, holding the ConnectToCloudResult as
 * a string; the module's connect tracking picks Success or Failure for it.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public sealed class ConnectToCloudCompletedEvent : UsageLoggingEventBase
{
    public ConnectToCloudCompletedEvent(ConnectToCloudResult result)
    {
        Result = result.ToString();
    }

    [DataDictionary(ValidFrom = "20.2")]
    public string Result { get; }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
