/*
 * Lifecycle contract with four calls: initialize, reinitialize, and subscribe to or unsubscribe
 * from events.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IInitializing
{
    void Initialize();

    void Reinitialize();

    void SubscribeToEvents();

    void UnsubscribeFromEvents();
}
