/*
 * Event with no payload, published after the per-side programming states are updated.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

public class InstrumentsProgrammingStateChangedEvent : PhoenixEvent<InstrumentsProgrammingStateChangedEvent>
{
};
