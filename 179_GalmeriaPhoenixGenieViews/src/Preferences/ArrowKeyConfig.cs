namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Modes of the Arrow Key Configuration.
/// </summary>
public enum ArrowKeyConfig
{
    /// <summary>
    /// The down arrow key with a default value of increases.
    /// The up arrow will contrast with the value down arrow;
    /// it will be automatically set to decrease.
    /// </summary>
    DownIncreasesDecibels,

    /// <summary>
    /// The down arrow key with a default value of decrease.
    /// The up arrow will contrast with the value of the down arrow;
    /// it will automatically be set to increase.
    /// </summary>
    DownDecreasesDecibels
}
