/*
 * Event with no payload that signals only that it was published.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class IsActiveViewBusyChangedEvent : PhoenixEvent<IsActiveViewBusyChangedEvent>
    {

    }
}
