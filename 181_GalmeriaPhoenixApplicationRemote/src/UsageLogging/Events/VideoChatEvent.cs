/*
 * Usage-logging event for a change in a video chat device that pairs the kind of device with its
 * new state; both arrive as typed values and are kept as strings.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public class VideoChatEvent : UsageLoggingEventBase
{
    public VideoChatEvent(VideoChatDeviceKind videoChatDeviceKind, VideoChatDeviceState videoChatDeviceState)
    {
        // Each event describes one device kind and one state, so a change to another kind of
        // device is reported by a separate event.
        DeviceKind = videoChatDeviceKind.ToString();
        State = videoChatDeviceState.ToString();
    }

    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public string DeviceKind { get; }

    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public string State { get; }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
