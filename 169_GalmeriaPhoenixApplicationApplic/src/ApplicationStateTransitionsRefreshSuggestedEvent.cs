/*
 * Event with no payload: subscribers learn only that it was published.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class ApplicationStateTransitionsRefreshSuggestedEvent : PhoenixEvent<ApplicationStateTransitionsRefreshSuggestedEvent>
    {
    }
}
