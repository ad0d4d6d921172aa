/*
 * Builds the Notification that AndroidForegroundService creates in OnCreate.
 */
using Android.App;

namespace Syrora.OneApp.Platforms.Android.Foreground;

public interface IAndroidForegroundNotificationFactory
{
    Notification CreateNotification();
}
