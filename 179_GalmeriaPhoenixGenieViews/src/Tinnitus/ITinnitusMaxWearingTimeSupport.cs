namespace Galmeria.Phoenix.GenieViews.Tinnitus;

/// <summary>
/// Represents a method to support the tinnitus max wearing time.
/// </summary>
public interface ITinnitusMaxWearingTimeSupport
{
    /// <summary>
    /// Subscribes to the needed events.
    /// </summary>
    void SubscribeToEvents();

    /// <summary>
    /// Unsubscribes from the events.
    /// </summary>
    void UnsubscribeFromEvents();
}
