/*
 * Usage-logging event for a change of PhoneConnectionStatus, which the module logs whenever a
 * phone connection status change event arrives; the status is kept as its string form.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public class HcpEndUserConnectionChangeEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public string Status { get; }

    public HcpEndUserConnectionChangeEvent(PhoneConnectionStatus status)
    {
        // The string is fixed at construction; the event keeps no reference to the status value
        // itself.
        Status = status.ToString();
    }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
