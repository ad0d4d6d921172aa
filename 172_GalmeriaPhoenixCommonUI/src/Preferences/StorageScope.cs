namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Describes where view model properties may store their values
/// based on their configuration in PreferenceGroup.xml.
/// </summary>
public enum StorageScope
{
    /// <summary>
    /// Where a preference value is stored. Each IPreferenceStorage reports one of these as its
    /// StorageScope.
    /// </summary>
    ApplicationLifetime,
    LocalMachine,
    FittingSession,
    HCP,
    Mocks,
    Custom,
    User = HCP,
    Session = FittingSession
}
