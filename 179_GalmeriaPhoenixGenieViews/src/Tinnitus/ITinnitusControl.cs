namespace Galmeria.Phoenix.GenieViews.Tinnitus;

/// <summary>
/// One control of the tinnitus page (on/off, microphone mute, level steering, maximum wearing time per side), as
/// ITinnitusControlFactory hands it out and TinnitusViewModel drives it: initialized when the page loads and
/// subscribed to the business-logic events while the page is shown.
/// </summary>
public interface ITinnitusControl
{
    void Initialize();

    void SubscribeToEvents();

    void UnsubscribeFromEvents();
}
