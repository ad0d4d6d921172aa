namespace OneApp.Start;

/// <summary>
/// The phone's location service (030's is Android only): location on; the app's permission not granted until it
/// asks, the phone's user then grants it.
/// </summary>
internal sealed class PhoneLocation : Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo
{
    private readonly System.Reactive.Subjects.BehaviorSubject<bool> _granted = new(false);

    public IObservable<bool> PermissionGranted => _granted;

    public bool LocationEnabled => true;

    public bool LocationServicesAvailable => true;

    public bool SupportsPreciseLocation => true;

    public bool SupportsLocationInUse => false;

    public bool PreciseLocationEnabled => _granted.Value;

    public Task<bool> IsLocationPermissionGranted() => Task.FromResult(_granted.Value);

    public Task<bool> RequestLocationPermission()
    {
        _granted.OnNext(true);
        return Task.FromResult(true);
    }
}

/// <summary>
/// The phone's location fixes (030's tracker reads Android's location listener): the phone's position as it is given,
/// the last one to a new listener and each later one as an update.
/// </summary>
public sealed class PhoneLocationTracker : Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker
{
    private readonly System.Reactive.Subjects.ReplaySubject<Microsoft.Maui.Devices.Sensors.Location> _fixes = new(1);
    private Microsoft.Maui.Devices.Sensors.Location _current;

    /// <summary>The phone is at this position (a new fix).</summary>
    public void MoveTo(Microsoft.Maui.Devices.Sensors.Location location)
    {
        _current = location;
        _fixes.OnNext(location);
    }

    public IDisposable Subscribe(IObserver<Microsoft.Maui.Devices.Sensors.Location> observer) => _fixes.Subscribe(observer);

    public Task<Microsoft.Maui.Devices.Sensors.Location> GetCurrentLocation() => Task.FromResult(_current);
}
