namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

/// <summary>
/// Represents constant values, which indicates trigger of battery notifications.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum BatteryNotificationsTriggeredBy
{
    /// <summary>
    /// Renaming members may break apps that consume the logged names.
    /// </summary>
    AppLaunched,
    StateChanged,
}
