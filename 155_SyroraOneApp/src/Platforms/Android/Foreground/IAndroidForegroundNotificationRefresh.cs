/*
 * Declares one method that accepts a Notification to refresh.
 */
using Android.App;

namespace Syrora.OneApp.Platforms.Android.Foreground;

public interface IAndroidForegroundNotificationRefresh
{
    public void RefreshNotification(Notification notification);
}
