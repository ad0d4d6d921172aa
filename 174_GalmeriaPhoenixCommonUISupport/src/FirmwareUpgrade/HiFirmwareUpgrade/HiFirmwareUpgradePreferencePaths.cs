namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;

using Galmeria.Phoenix.CommonUI.Preferences; // was "using Preferences;", which inside CommonUI.Support finds 174's CommonUI.Support.Preferences; PreferencePath is 172's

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
