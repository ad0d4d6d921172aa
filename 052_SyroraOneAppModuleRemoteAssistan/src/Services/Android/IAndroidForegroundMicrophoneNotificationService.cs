/*
 * Supplies an Android Notification plus the integer id it is shown under.
 */
using Android.App;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

public interface IAndroidForegroundMicrophoneNotificationService
{
    Notification CreateNotification();
    int Id { get; }
}
