/*
 * Usage-logging event for an attempt to connect to a hearing instrument, storing the connection
 * status and the side as strings built at construction.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public sealed class ConnectToHearingInstrumentsEvent : UsageLoggingEventBase
{
    public ConnectToHearingInstrumentsEvent(ConnectToHearingInstrumentStatus instrumentStatus, StrictSide side)
    {
        Status = instrumentStatus.ToString();
        // One event covers one side value, while HIsConnectionStatusChangedEvent carries left and
        // right together.
        Side = side.ToString();
    }

    [DataDictionary(ValidFrom = "20.2")]
    public string Status { get; }

    [DataDictionary(ValidFrom = "20.2")]
    public string Side { get; }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
