/*
 * Reports location state on Android: the permission, whether location is switched on, whether
 * Google Play services are present, and whether precise location is granted. Permission checks and
 * requests choose the permission type from the OS version and push each result into a subject.
 * PermissionGranted runs one check when first subscribed, then follows every later check or
 * request, replaying the latest value to new subscribers.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Location;

using Microsoft.Maui.ApplicationModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions.CustomPermissions;
using AndroidX.Core.Content;

public sealed class LocationInfoAndroid : ILocationInfo
{
    private readonly IPermissionHandler _permissionHandler;
    private readonly INativeServiceProvider _nativeServiceProvider;
    /// <summary>
    /// Receives the results of IsLocationPermissionGranted and RequestLocationPermission and feeds
    /// them into PermissionGranted.
    /// </summary>
    private readonly ISubject<bool> _isPermissionGrantedSubject = new Subject<bool>();

    public LocationInfoAndroid(IPermissionHandler permissionHandler, INativeServiceProvider nativeServiceProvider)
    {
        _permissionHandler = permissionHandler;
        _nativeServiceProvider = nativeServiceProvider;
        // AutoConnect connects on the first subscriber, which runs the check once, and Replay(1)
        // keeps the last value for later subscribers. Concat reaches the subject only after that
        // check completes. Results pushed before then, including the one made inside this first
        // check, do not appear in the stream, so the first check is seen once.
        PermissionGranted = Observable.FromAsync(IsLocationPermissionGranted)
            .Concat(_isPermissionGrantedSubject)
            .Replay(1)
            .AutoConnect();
    }

    public IObservable<bool> PermissionGranted { get; }

    public bool LocationEnabled
    {
        get
        {
            global::Android.Locations.LocationManager? locationManager = _nativeServiceProvider.LocationManager;
            // From Android 9 (P) the overall location switch is read. Earlier versions only check
            // the GPS provider, so location from the network alone counts as disabled there.
            if (OperatingSystem.IsAndroidVersionAtLeast((int)global::Android.OS.BuildVersionCodes.P))
            {
                // A missing location manager reports location as disabled.
                return locationManager?.IsLocationEnabled ?? false;
            }

            return locationManager?.IsProviderEnabled(global::Android.Locations.LocationManager.GpsProvider) ?? false;
        }
    }

    public bool LocationServicesAvailable
    {
        get
        {
            if (_nativeServiceProvider.AppContext == null)
            {
                return false;
            }

            global::Android.Gms.Common.GoogleApiAvailabilityLight api = global::Android.Gms.Common.GoogleApiAvailability.Instance;
            // Any result code other than Success yields false, including cases where the services
            // are present but outdated.
            int resultCode = api.IsGooglePlayServicesAvailable(_nativeServiceProvider.AppContext);
            return resultCode == global::Android.Gms.Common.ConnectionResult.Success;
        }
    }

    /// <summary>
    /// These version gates choose the permission type: R or later uses the precise type, Q uses the
    /// in-use type, and older versions use the basic type. For example, Android 10 checks and
    /// requests the in-use type.
    /// </summary>
    public bool SupportsPreciseLocation => OperatingSystem.IsAndroidVersionAtLeast((int)global::Android.OS.BuildVersionCodes.R);

    public bool SupportsLocationInUse => OperatingSystem.IsAndroidVersionAtLeast((int)global::Android.OS.BuildVersionCodes.Q);

    public bool PreciseLocationEnabled
    {
        get
        {
            // Below R, or without a context, precise location is reported as enabled, so false
            // appears only when fine location is actually not granted.
            if (!SupportsPreciseLocation || _nativeServiceProvider.AppContext == null)
            {
                return true;
            }

            global::Android.Content.PM.Permission permissionResult = ContextCompat.CheckSelfPermission(_nativeServiceProvider.AppContext, global::Android.Manifest.Permission.AccessFineLocation);
            return permissionResult == global::Android.Content.PM.Permission.Granted;
        }
    }

    public async Task<bool> IsLocationPermissionGranted()
    {
        var permissionStatus = SupportsPreciseLocation
            ? await _permissionHandler.CheckForPermissionAsync<LocationPrecisePermission>()
            : SupportsLocationInUse
                ? await _permissionHandler.CheckForPermissionAsync<LocationInUsePermission>()
                : await _permissionHandler.CheckForPermissionAsync<LocationBasicPermission>();
        // Every status other than Granted counts as not granted.
        var granted = permissionStatus == PermissionStatus.Granted;
        // Pushed even when the value has not changed, so subscribers can receive the same value
        // twice in a row.
        _isPermissionGrantedSubject.OnNext(granted);
        return granted;
    }

    public async Task<bool> RequestLocationPermission()
    {
        var permissionStatus = SupportsPreciseLocation
            ? await _permissionHandler.RequestPermissionAsync<LocationPrecisePermission>()
            : SupportsLocationInUse
                ? await _permissionHandler.RequestPermissionAsync<LocationInUsePermission>()
                : await _permissionHandler.RequestPermissionAsync<LocationBasicPermission>();
        var granted = permissionStatus == PermissionStatus.Granted;
        // A request result goes through the same subject, so a grant made here reaches every
        // PermissionGranted subscriber.
        _isPermissionGrantedSubject.OnNext(granted);
        return granted;
    }
}
