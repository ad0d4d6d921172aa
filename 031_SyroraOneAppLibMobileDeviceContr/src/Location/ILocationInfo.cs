namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Location;

/// <summary>
/// Location permission and capability queries; PermissionGranted pushes permission changes.
/// </summary>
public interface ILocationInfo
{
    IObservable<bool> PermissionGranted { get; }

    /// <summary>
    ///     Returns whether location services are currently turned on for the application
    /// </summary>
    bool LocationEnabled { get; }

    /// <summary>
    ///     Returns whether location services are supported on the device
    /// </summary>
    bool LocationServicesAvailable { get; }

    /// <summary>
    ///     Returns whether precise location is supported
    /// </summary>
    public bool SupportsPreciseLocation { get; }

    /// <summary>
    ///     Returns whether location in use is supported
    /// </summary>
    public bool SupportsLocationInUse { get; }

    /// <summary>
    ///     Returns whether precise location is enabled
    /// </summary>
    public bool PreciseLocationEnabled { get; }

    /// <summary>
    /// Checks without prompting, whereas RequestLocationPermission may prompt.
    /// </summary>
    Task<bool> IsLocationPermissionGranted();

    Task<bool> RequestLocationPermission();
}
