/*
 * Event published through the PhoenixEvent base that carries a single condition id string.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class ApplicationStateTransitionsForConditionRefreshSuggestedEvent : PhoenixEvent<ApplicationStateTransitionsForConditionRefreshSuggestedEvent>
    {
        public string ConditionId { get; set; }
    }
}
