/*
 * Exposes a NotificationCompat.Builder through one read-only property.
 */
using AndroidX.Core.App;

namespace Syrora.OneApp.Platforms.Android.Foreground;

public interface IAndroidForegroundNotificationBuilderProvider
{
    NotificationCompat.Builder Builder { get; }
}
