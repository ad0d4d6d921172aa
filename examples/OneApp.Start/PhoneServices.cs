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
