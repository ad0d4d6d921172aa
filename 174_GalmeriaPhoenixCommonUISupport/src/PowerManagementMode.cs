namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Values are set to 0 and 1.
/// </summary>
public enum PowerManagementMode
{
    None = 0,
    BatteryProtectionMode = 1,
    // h12ad: the names 179's SaveSettingsModule/SaveSettingsViewModel give the modes: the standard one (default; standard title) and battery protection
    FittingSoftwareMode = None,
    Program = None,
    Battery = BatteryProtectionMode,
}
