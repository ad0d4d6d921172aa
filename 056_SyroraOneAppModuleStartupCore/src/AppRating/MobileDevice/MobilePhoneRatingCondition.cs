#if ANDROID
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
#endif
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;

namespace Syrora.OneApp.Module.Startup.Core.AppRating.MobileDevice;

public sealed class MobilePhoneRatingCondition : IAppRatingCondition
{
    private readonly IDeviceInfo _deviceInfo;
    private readonly IKeepAppAliveManager _keepAliveManager;
    private readonly IAppLogger<MobilePhoneRatingCondition> _logger;
    /// <summary>
    /// Bytes subtracted from the required RAM so that devices advertised at the threshold still
    /// pass.
    /// </summary>
    private const long MemoryConversionSizeSafetyMargin = 550_000_000;

    public MobilePhoneRatingCondition(
        IDeviceInfo deviceInfo,
        IKeepAppAliveManager keepAliveManager,
        IAppLogger<MobilePhoneRatingCondition> logger
    )
    {
        _deviceInfo = deviceInfo;
        _keepAliveManager = keepAliveManager;
        _logger = logger;
    }

    /// <summary>
    /// Only the version check and the memory check log even when they pass; a later check is
    /// skipped once an earlier one fails.
    /// </summary>
    private bool IsRequiredAndroidVersion(AppRatingParameters parameters)
    {
        var isRequired = _deviceInfo.OsVersion >= parameters.AndroidMinimumVersion;
        _logger.Debug(
            "Android version is {deviceInfo_OsVersion}. Minimum required: {minimum}. Result: {isRequired}",
            _deviceInfo.OsVersion, parameters.AndroidMinimumVersion, isRequired);
        return isRequired;
    }

    private bool IsMemorySizeEnough(AppRatingParameters parameters)
    {
        var requiredMemorySize = GetRequiredMemorySize(parameters);
        var memorySize = GetMemorySize();
        var isEnough = memorySize >= requiredMemorySize;
        _logger.Debug(
            "Memory size is {memorySize}. Minimum required: {minimum}. Result: {isRequired}",
            memorySize, parameters.AndroidMinimumRamGigabytes, isEnough);
        return isEnough;
    }

    private bool IsScreenSizeEnough(AppRatingParameters parameters)
    {
        var screenSize = GetScreenSize();
        // The lower bound is inclusive and the upper bound exclusive, so a screen exactly at the
        // maximum fails.
        var isEnough = parameters.AndroidMinimumScreenDiagonalInch <= screenSize &&
                       screenSize < parameters.AndroidMaximumScreenDiagonalInch;
        _logger.Debug(
            "Screen size is {screenSize}. Required: {minimum} - {maximum}. Result: {isEnough}",
            screenSize, parameters.AndroidMinimumScreenDiagonalInch, parameters.AndroidMaximumScreenDiagonalInch, isEnough);
        return isEnough;
    }

    private bool IsStickyConnectionEnabled(AppRatingParameters parameters)
    {
        // When sticky connection is not required, the check passes without reading the keep-alive
        // state.
        if (!parameters.AndroidRequiresStickyConnectionEnabled)
        {
            return true;
        }

        var isEnabled = _keepAliveManager.Enabled;
        _logger.Debug("Sticky connection is enabled: {isEnabled}", isEnabled);
        return isEnabled;
    }

    // Won't work on previews
    // https://github.com/xamarin/xamarin-android/issues/2240
    private static double GetScreenSize()
    {
#if !ANDROID
        return 0;
#else
        var context = Application.Context;
        var displayMetrics = context.Resources?.DisplayMetrics;

        // Below API 31, or without display metrics, the size is 0, which fails any positive
        // minimum.
        if (OperatingSystem.IsAndroidVersionAtLeast(31) && displayMetrics != null)
        {
            var windowManager = context.GetSystemService(Context.WindowService)?.JavaCast<IWindowManager>();
            var bounds = windowManager?.CurrentWindowMetrics.Bounds;
            if (bounds == null)
            {
                return 0;
            }

            var width = bounds.Width();
            var height = bounds.Height();
            // Pixels divided by dots per inch give inches per axis; the diagonal follows from
            // Pythagoras, e.g. 1080/400 and 2400/400 give about 6.58.
            var screenWidth = width / displayMetrics.Xdpi;
            var screenHeight = height / displayMetrics.Ydpi;
            var screenDiagonal = Math.Sqrt(Math.Pow(screenWidth, 2) + Math.Pow(screenHeight, 2));
            return screenDiagonal;
        }

        return 0;
#endif
    }

    private static long GetMemorySize()
    {
#if !ANDROID
        return 0;
#else
        var activityManager = Application.Context.GetSystemService(Context.ActivityService) as ActivityManager;
        var mi = new ActivityManager.MemoryInfo();
        // If the activity service is unavailable, TotalMem stays at its default, so the memory
        // check fails for any positive requirement.
        activityManager?.GetMemoryInfo(mi);
        return mi.TotalMem;
#endif
    }

    private long GetRequiredMemorySize(AppRatingParameters parameters)
    {
        return MemorySizeAdjuster.Adjust(parameters.AndroidMinimumRamGigabytes, MemoryConversionSizeSafetyMargin);
    }

    public async Task<bool> IsMet(AppRatingParameters parameters)
    {
        _logger.Debug("Checking android device condition for app rating");
        // The checks are synchronous; the short-circuit order decides which ones run and log.
        var result = await Task.FromResult(IsRequiredAndroidVersion(parameters)
                                           && IsMemorySizeEnough(parameters)
                                           && IsScreenSizeEnough(parameters)
                                           && IsStickyConnectionEnabled(parameters)
        );
        _logger.LogConditionStatus(result);
        return result;
    }
}
