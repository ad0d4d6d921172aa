/*
 * Builds and caches the one persistent notification that the microphone foreground service shows,
 * and reposts notifications under the same id. The constructor gets the notification manager, the
 * localized channel name and a builder tied to one channel id. CreateNotification registers that
 * channel and configures the builder on its first call, then returns the cached instance on every
 * later call. RefreshNotification does nothing until CreateNotification has run.
 */
using System;
using System.Runtime.Versioning;
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using Application = Android.App.Application;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

public class AndroidForegroundMicrophoneNotificationService : IAndroidForegroundMicrophoneNotificationService
{
    private const string ForegroundNotificationGuid = "309e9607-16b9-405e-8e78-bdff8eede562";
    /// <summary>
    /// Computed once from a fixed GUID, so StartForeground and Notify use the same id and Notify
    /// replaces the shown notification rather than adding another.
    /// </summary>
    private static readonly int NotificationId = Guid.Parse(ForegroundNotificationGuid).GetHashCode();

    private const string NotificationChannelId = "android_foreground_microphone_service";
    private readonly ILocalizer _localizer;
    private readonly NotificationManager _notificationManager;
    private readonly string _foregroundServiceName;

    private Notification _notification;

    public AndroidForegroundMicrophoneNotificationService(ILocalizer localizer)
    {
        _localizer = localizer;
        _notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
        _foregroundServiceName = localizer.GetString("ForegroundService_Notification_Name");

        // Public, so other code can adjust the builder that CreateNotification configures and
        // build a new notification for RefreshNotification.
        Builder = new NotificationCompat.Builder(Application.Context, NotificationChannelId);
    }

    public int Id => NotificationId;

    public NotificationCompat.Builder Builder { get; }

    public Notification CreateNotification()
    {
        if (_notification != null)
            return _notification;

        var channel = new NotificationChannel(NotificationChannelId, _foregroundServiceName, NotificationImportance.High);
        channel.SetShowBadge(false);
        _notificationManager?.CreateNotificationChannel(channel);

        var intent = Application.Context?.PackageManager?
            .GetLaunchIntentForPackage(Application.Context?.PackageName);

        intent?.AddCategory(Intent.CategoryLauncher);
        intent?.SetAction(Intent.ActionMain);

        // Tapping the notification fires this intent, which opens the app's launch activity.
        // Android 12 and later require the Immutable flag or its mutable counterpart.
        var pendingIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.Immutable);
        // Falls back to 0 when the context or its resources are null, or when GetIdentifier finds
        // no such drawable.
        var micOnIcon = (Application.Context?.Resources?.GetIdentifier("icon_mic_on", "drawable", Application.Context.PackageName)).GetValueOrDefault();

        _notification = Builder?
            .SetOngoing(true)
            .SetVisibility(1)
            .SetSilent(true)
            .SetSmallIcon(micOnIcon)
            .SetSubText(_localizer.GetString("AndroidForegroundMicrophoneService_Notification_Subtext"))
            .SetChannelId(NotificationChannelId)
            .SetContentIntent(pendingIntent)
            .SetShowWhen(false)
            .SetForegroundServiceBehavior(NotificationCompat.ForegroundServiceImmediate)
            .Build();

        return _notification;
    }

    public void RefreshNotification(Notification notification)
    {
        if (_notificationManager == null || _notification == null)
            return;

        _notificationManager.Notify(NotificationId, notification);
    }
}
