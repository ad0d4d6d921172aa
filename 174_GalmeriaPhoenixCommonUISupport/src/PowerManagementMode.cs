namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Values are set to 0 and 1.
/// </summary>
public enum PowerManagementMode
{
    None = 0,
    BatteryProtectionMode = 1,
    // 179's save-settings dialog: opened for battery protection (Battery), or the standard save its module defaults to
    // (FittingSoftwareMode) and Program, which "share the standard" title and content with any mode but Battery (as None)
    Battery = BatteryProtectionMode,
    FittingSoftwareMode = None,
    Program = None,
}
