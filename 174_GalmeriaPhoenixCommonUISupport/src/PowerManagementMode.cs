namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Values are set to 0 and 1.
/// </summary>
public enum PowerManagementMode
{
    None = 0,
    BatteryProtectionMode = 1,
}
