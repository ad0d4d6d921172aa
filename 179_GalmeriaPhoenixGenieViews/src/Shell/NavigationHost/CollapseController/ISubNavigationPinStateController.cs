namespace Galmeria.Phoenix.GenieViews.Shell.NavigationHost.CollapseController;

/// <summary>
/// Indicates to outer world if there is a need to display the 'expanded but temporary' state
/// and automatically collapse the navigation controls when not used.
/// </summary>
public interface ISubNavigationPinStateController
{
    /// <summary>
    /// Gets a value indicating whether sub navigation is currently pinned or not.
    /// </summary>
    bool IsSubNavPinned { get; }

    /// <summary>
    /// Gets a value indicating whether the sub navigation pin state is currently in a
    /// mandatory enabled state and manual pinning is not possible.
    /// </summary>
    bool IsSubNavForcedToUnpin { get; }

    /// <summary>
    /// Unpins the sub navigation.
    /// </summary>
    void Unpin();

    /// <summary>
    /// Pins the sub navigation.
    /// </summary>
    void Pin();

    /// <summary>
    /// Toggle the pin state of the sub navigation.
    /// </summary>
    void TogglePinState();
}
