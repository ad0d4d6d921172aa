/*
 * Reports whether Android exempts this app from battery optimizations, and asks the user for that
 * exemption. On OS major versions below 15, or when the app is already exempt,
 * RequestIgnoreOptimizations returns true without showing anything. Otherwise it opens the system
 * request screen from the current AppCompatActivity. The task it returns stays pending until
 * SetResult receives RequestCode. It then queries PowerManager again, so the result reflects the
 * actual exemption state and not the user's answer in the dialog.
 */
using AndroidX.AppCompat.App;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using AndroidUri = Android.Net.Uri;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Battery;

public sealed class BatteryOptimizationsInfo : IBatteryOptimizationsInfo, IIgnoreBatteryOptimizationResultHandler
{
    private readonly IDeviceInfo _deviceInfo;
    /// <summary>
    /// SetResult compares its argument with this value; any other value leaves the pending task
    /// untouched.
    /// </summary>
    private const int RequestCode = 10001;
    private TaskCompletionSource? _taskCompletionSource;

    public BatteryOptimizationsInfo(IDeviceInfo deviceInfo)
    {
        this._deviceInfo = deviceInfo;
    }

    public bool IgnoresBatteryOptimizations => IgnoresBatteryOptimizationsInternal();

    public Task<bool> RequestIgnoreOptimizations()
    {
        if (this._deviceInfo.OsVersion.Major < 15 || IgnoresBatteryOptimizationsInternal())
        {
            return Task.FromResult(true);
        }

        if (Platform.CurrentActivity is not AppCompatActivity activity)
        {
            // The request has to be started from an AppCompatActivity, so any other kind of
            // activity, or none at all, throws.
            throw new InvalidOperationException("Current activity is not an instance of AppCompatActivity.");
        }

        var intent = new Intent(Settings.ActionRequestIgnoreBatteryOptimizations);
        intent.SetData(AndroidUri.Parse("package:" + activity.PackageName));

        activity.StartActivityForResult(intent, RequestCode);

        // Only one pending request is tracked; SetResult completes whichever source was created
        // last.
        this._taskCompletionSource = new TaskCompletionSource();

        return this._taskCompletionSource.Task.ContinueWith(_ => IgnoresBatteryOptimizationsInternal());
    }

    public void SetResult(int resultCode)
    {
        if (resultCode == RequestCode)
        {
            // TrySetResult means repeated calls with 10001 after completion do nothing and do not
            // throw.
            this._taskCompletionSource?.TrySetResult();
        }
    }

    private static bool IgnoresBatteryOptimizationsInternal()
    {
        // If the power service is unavailable, the app is reported as not exempt.
        if (global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.PowerService) is not PowerManager
            powerManager)
        {
            return false;
        }

        return powerManager.IsIgnoringBatteryOptimizations(global::Android.App.Application.Context.PackageName!);
    }
}
