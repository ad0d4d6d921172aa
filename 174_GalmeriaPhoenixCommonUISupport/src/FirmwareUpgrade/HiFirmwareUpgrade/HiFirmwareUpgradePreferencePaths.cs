namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;

using Preferences;

/// <summary>
/// Holds the preference locations used by hearing-instrument firmware updates, all under the
/// "Update" category.
/// </summary>
public static class HiFirmwareUpgradePreferencePaths
{
    /// <summary>
    /// Specifies the preferred update mode that the user wants. If <c>null</c>, no preference has been set. Ignored if there are constraints
    /// against the preferred update mode (for example devices without support for a certain update).
    /// </summary>
    public static PreferencePath PreferredUpdateMode { get; } = new()
    {
        Category = "Update",
        Element = nameof(PreferredUpdateMode),
    };
}
