namespace Galmeria.Phoenix.GenieViews.HiSideIndicator;

/// <summary>
/// Configuration ids for the HiSideIndicator.
/// </summary>
public enum HiSideIndicatorConfigurationId
{
    /// <summary>
    /// A stateful configuration, that waits for a state change before it animates.
    /// </summary>
    Stateful = 0,

    /// <summary>
    /// A stateless configuration, that only displays the final values.
    /// </summary>
    Stateless = 1,
}
