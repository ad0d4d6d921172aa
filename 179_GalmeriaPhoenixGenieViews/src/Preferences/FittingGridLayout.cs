namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Defines the layouts of the fitting areas in Fitting application
/// </summary>
public enum FittingGridLayout
{
    /// <summary>
    /// Undefined layout.
    /// </summary>
    Undefined,

    /// <summary>
    /// Show MPO grid and all channels collapsed (2-6kHz)
    /// </summary>
    AllChannelsCollapsed,

    /// <summary>
    /// Show channels and MPO grids expanded (125-8kHz)
    /// </summary>
    AllChannelsExpanded,

    /// <summary>
    /// Show MPO and all channels expanded grids (125-12kHz)
    /// </summary>
    AllChannelsExpandedPlusMpo
}
