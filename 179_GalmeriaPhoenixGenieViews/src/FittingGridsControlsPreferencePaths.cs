using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// A collection of preference paths for visual elements in the fitting grids.
/// </summary>
public static class FittingGridsControlsPreferencePaths
{
    /// <summary>
    /// Preference path for states of controls in the fitting grid.
    /// </summary>
    public static readonly PreferencePath ShowCompressionRatioPath =
        new()
        {
            Category = "FittingGrid",
            Element = "ShowCompressionRatio"
        };

    /// <summary>
    /// Preference path for states of controls in the fitting grid.
    /// </summary>
    public static readonly PreferencePath ShowMPOPath =
        new()
        {
            Category = "FittingGrid",
            Element = "ShowMPO"
        };
}
