/*
 * Names the update states of the maintenance and primary apps.
 */
namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Device update state name
/// </summary>
public enum DeviceUpdateStateName
{
    None = 0,
    Initial = 1,
    UpdatingMaintenance = 2,
    UpdatedMaintenance = 3,
    UpdatingMaintenanceFailed = 4,
    UpdatingPrimary = 5,
    UpdatedPrimary = 6,
    UpdatingPrimaryFailed = 7,
    /// <summary>
    /// Unnumbered members take the next values: 8, 9 and 10.
    /// </summary>
    FailedMaintenance,
    FailedPrimary,
    Uninitialized,
}
