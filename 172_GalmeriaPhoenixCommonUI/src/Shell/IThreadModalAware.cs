/*
 * Pairs subscribe and unsubscribe methods for entering and leaving thread modal; detach with the
 * same handler.
 */
namespace Galmeria.Phoenix.CommonUI.Shell;

public interface IThreadModalAware
{
    void SubscribeToEnterThreadModal(EventHandler handler);
    void SubscribeToLeaveThreadModal(EventHandler handler);

    void UnsubscribeFromEnterThreadModal(EventHandler handler);
    void UnsubscribeFromLeaveThreadModal(EventHandler handler);
}
