/*
 * One entry point for starting the foreground service, implemented by
 * AndroidForegroundServiceLauncher.
 */
namespace Syrora.OneApp.Platforms.Android.Foreground;

public interface IAndroidForegroundServiceLauncher
{
    public void SafeStart();
}
