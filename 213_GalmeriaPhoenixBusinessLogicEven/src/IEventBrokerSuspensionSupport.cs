/*
 * Declares paired suspend and resume operations, each keyed by a fitting session identifier.
 */
namespace Galmeria.Phoenix.BusinessLogic.EventBroker;

public interface IEventBrokerSuspensionSupport
{
    void SuspendEvents(string fittingSessionId);
    void ResumeEvents(string fittingSessionId);
}
