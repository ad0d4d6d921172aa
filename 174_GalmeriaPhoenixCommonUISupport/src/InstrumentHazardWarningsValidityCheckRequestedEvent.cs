/*
 * Event with no data fields; its arrival alone is the whole signal.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class InstrumentHazardWarningsValidityCheckRequestedEvent : PhoenixEvent<InstrumentHazardWarningsValidityCheckRequestedEvent>
    {
    }
}
