/*
 * Resolves Android system services on demand from the application context supplied by the context
 * provider. Every property reads the context again on each access, so each one returns null while
 * no context is available.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;

using global::Android.Content;
using global::Android.Locations;
using global::Android.Net;
using global::Android.Bluetooth;
using global::Android.Runtime;
using Microsoft.Maui.Handlers;
using Object = Java.Lang.Object;
using global::Android.App;
using global::Android.App.Usage;
using AndroidX.Work;

public sealed class NativeServiceProvider : INativeServiceProvider
{
    private readonly IAppContextProvider _appContextProvider;

    public NativeServiceProvider(IAppContextProvider appContextProvider)
    {
        _appContextProvider = appContextProvider;
    }

    public Context? AppContext => _appContextProvider.AppContext;

    /// <summary>
    /// The adapter is reached through BluetoothManager; the result is null if the service is not a
    /// BluetoothManager or the device has no adapter.
    /// </summary>
    public BluetoothAdapter? BluetoothAdapter =>
        (_appContextProvider.AppContext?.GetSystemService(Context.BluetoothService) as BluetoothManager)?.Adapter;

    public NotificationManager? NotificationManager => (NotificationManager?)_appContextProvider.AppContext?.GetSystemService(Context.NotificationService);

    public LocationManager? LocationManager => (LocationManager?)_appContextProvider.AppContext?.GetSystemService(Context.LocationService);

    public ConnectivityManager? ConnectivityManager => (ConnectivityManager?)_appContextProvider.AppContext?.GetSystemService(Context.ConnectivityService);

    /// <summary>
    /// The usage stats service is looked up by its service name string rather than a Context
    /// constant.
    /// </summary>
    public UsageStatsManager? UsageStatsManager => (UsageStatsManager?)_appContextProvider.AppContext?.GetSystemService("usagestats");

    /// <summary>
    /// WorkManager.GetInstance needs a non-null context, hence the explicit check.
    /// </summary>
    public WorkManager? WorkManager => _appContextProvider.AppContext is not null ? WorkManager.GetInstance(_appContextProvider.AppContext) : null;
}
