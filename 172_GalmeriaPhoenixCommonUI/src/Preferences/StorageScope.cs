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
    Session = FittingSession,
    // The other names the views (179) store preferences under
    Transient = ApplicationLifetime,
    Machine = LocalMachine,
    Local = LocalMachine,
    Global = LocalMachine, // kept for every user of the machine (179 PediatricFittingModePreference)
    Client = Custom + 1,
    UserSession,
    System,
    Site,
    Device,
    MachineUser,
    MachineAndRole,
    // The fitter's (HCP) preference storage (174 HCPPreferenceStorageBase) reports this scope; the providers store under HCP / User
    MachineAndUser = HCP,
    // 174's Verifit preferences store "per user and machine" (ClfsPreferenceProvider's comment) as UserMachine; the
    // fitter's (...Hcp) preferences of 174's disclaimer/AutoFit providers store as Remote: the fitter's (HCP) storage
    UserMachine = MachineAndUser,
    Remote = HCP
}
