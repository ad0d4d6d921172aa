/*
 * Usage-logging event for remote assistance being turned on or off; it records that flag together
 * with whether background blur was enabled at that moment, both plain booleans set once in the
 * constructor.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public sealed class RemoteAssistanceTurnOnOffEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "20.2")]
    public bool IsTurnedOn { get; }

    [DataDictionary(ValidFrom = "24.2",
        Description = "State of background blur setting when a remote session is started/ended",
        Purpose = "Allows us to measure background blur feature usage")]
    public bool IsBlurOn { get; }

    public RemoteAssistanceTurnOnOffEvent(bool isTurnedOn, bool isBlurOn)
    {
        IsTurnedOn = isTurnedOn;
        IsBlurOn = isBlurOn;
    }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 1, 0, 0);
}
