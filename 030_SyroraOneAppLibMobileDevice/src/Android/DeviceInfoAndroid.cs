/*
 * Reports Android device details: the security patch string, the app's standby bucket, and whether
 * background data is unrestricted. The standby bucket and the background check both read system
 * managers through the injected native service provider, and each degrades to null or false when a
 * manager is unavailable.
 */
using Android.App.Usage;
using Android.Net;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Shared;
using OperatingSystem = System.OperatingSystem;

namespace Syrora.OneApp.Lib.MobileDevice.Android;

public sealed class DeviceInfoAndroid : DeviceInfoCore
{
    private readonly INativeServiceProvider _nativeServiceProvider;

    public DeviceInfoAndroid(INativeServiceProvider nativeServiceProvider)
    {
        _nativeServiceProvider = nativeServiceProvider;
    }

    public override string GetSecurityPatch()
    {
        // A null patch value becomes an empty string, so callers always get a non-null result.
        return global::Android.OS.Build.VERSION.SecurityPatch ?? string.Empty;
    }

    public override string? Bucket
    {
        get
        {
            // Returns null below API 28, where the standby bucket property cannot be used, and
            // also when no usage stats manager is available.
            if (!OperatingSystem.IsAndroidVersionAtLeast(28))
                return null;
            
            var usageStatsManager = _nativeServiceProvider.UsageStatsManager;
            return usageStatsManager?.AppStandbyBucket.ToString();
        }
    }

    public override Task<bool> CheckIfBackgroundRefreshIsEnabled()
    {
        var connectivityManager = _nativeServiceProvider.ConnectivityManager;
        // This is true only when the status equals Disabled; a null manager makes the comparison
        // false.
        var isEnabled = connectivityManager?.RestrictBackgroundStatus == RestrictBackgroundStatus.Disabled;

        return Task.FromResult(isEnabled);
    }
}
