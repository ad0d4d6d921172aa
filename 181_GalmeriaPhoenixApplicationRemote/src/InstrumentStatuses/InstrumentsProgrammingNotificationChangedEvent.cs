/*
 * Event with no payload, published when the combined programming notification changes value.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

public class InstrumentsProgrammingNotificationChangedEvent : PhoenixEvent<InstrumentsProgrammingNotificationChangedEvent>
{
};
