namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

/// <summary>
/// Represents constant values, which indicates trigger of keep connection alive.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum KeepAliveTriggeredBy
{
    /// <summary>
    /// Same members as BatteryNotificationsTriggeredBy, but a separate type.
    /// </summary>
    AppLaunched,
    StateChanged,
    DataCollectionSettings,
}
