/*
 * Event with no data fields; subscribers react to its arrival alone.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class NewFittingStartedEvent : PhoenixEvent<NewFittingStartedEvent>
    {
    }
}
