/*
 * Supplies Android system services and the app context. All members except WorkManager are
 * nullable, and callers here check the adapter and WorkManager for null.
 */
using Android.App;
using Android.App.Usage;
using Android.Net;
using Android.Runtime;
using AndroidX.Work;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;

public interface INativeServiceProvider
{
    Context? AppContext { get; }

    BluetoothAdapter? BluetoothAdapter { get; }

    NotificationManager? NotificationManager { get; }

    global::Android.Locations.LocationManager? LocationManager { get; }

    ConnectivityManager? ConnectivityManager { get; }

    UsageStatsManager? UsageStatsManager { get; }

    WorkManager WorkManager { get; }
}
