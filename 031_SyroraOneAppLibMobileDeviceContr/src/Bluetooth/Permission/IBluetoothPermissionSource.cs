namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;

/// <summary>
///     Determines if <see cref="IBluetoothStateTracker" /> should track the bluetooth state
/// </summary>
public interface IBluetoothPermissionSource
{
    /// <summary>
    ///     True if permission was granted. False if denied
    /// </summary>
    IObservable<bool> PermissionChange { get; }

    /// <summary>
    /// Null means the permission state could not be determined.
    /// </summary>
    Task<bool?> IsBluetoothPermissionGranted();
    /// <summary>
    /// Asks for permission; the outcome arrives through PermissionChange, not a return value.
    /// </summary>
    Task RequestBluetoothPermission();
}
