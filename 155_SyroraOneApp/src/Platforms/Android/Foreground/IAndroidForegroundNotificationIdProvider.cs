/*
 * Supplies the notification id AndroidForegroundService passes to StartForeground.
 */
namespace Syrora.OneApp.Platforms.Android.Foreground;

public interface IAndroidForegroundNotificationIdProvider
{
    int Id { get; }
}
