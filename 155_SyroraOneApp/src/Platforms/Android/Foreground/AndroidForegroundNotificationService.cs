/*
 * Builds and caches the one ongoing notification that keeps the Android foreground service alive,
 * and reposts updated notifications under the same id. The first CreateNotification call registers
 * the channel and configures the shared Builder, and later calls return the cached instance. Other
 * code can build a changed notification from the same Builder and pass it to RefreshNotification,
 * which posts it under Id so it replaces the visible one.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Platforms.Android.Widget;

namespace Syrora.OneApp.Platforms.Android.Foreground;

public sealed class AndroidForegroundNotificationService : IAndroidForegroundNotificationFactory, IAndroidForegroundNotificationRefresh, IAndroidForegroundNotificationIdProvider, IAndroidForegroundNotificationBuilderProvider
{
    #region Fields

    private const string ForegroundNotificationGuid = "c53ea409-2577-4f4a-9316-8d89e7f37b77";
    /// <summary>
    /// The id comes from a fixed GUID, so it stays the same for each instance and on every run.
    /// Both the first post and later refreshes use it, so a refresh replaces the notification
    /// instead of adding a second one.
    /// </summary>
    private static readonly int NotificationId = Guid.Parse(ForegroundNotificationGuid).GetHashCode();
    private const string NotificationChannelId = "android_foreground_service";

    private Notification? _notification;
    private readonly NotificationManager? _notificationManager;
    private readonly IWidgetContentTextProvider _widgetContentTextProvider;
    private readonly ILocalizer _localizer;
    private readonly string _foregroundServiceName;
    #endregion Fields

    #region Constructors
    public AndroidForegroundNotificationService(IWidgetContentTextProvider widgetContentTextProvider, ILocalizer localizer)
    {
        _widgetContentTextProvider = widgetContentTextProvider;
        _localizer = localizer;
        _notificationManager = global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.NotificationService) as NotificationManager;
        _foregroundServiceName = _localizer.GetString("ForegroundService_Notification_Name");
        // One builder is created against the channel id and shared through the Builder property.
        // CreateNotification changes it, so changes made by other holders carry into later builds.
        Builder = new NotificationCompat.Builder(global::Android.App.Application.Context, NotificationChannelId);
    }
    #endregion Constructors

    #region Properties
    public int Id => NotificationId;

    public NotificationCompat.Builder Builder { get; }
    #endregion Properties

    #region Methods
    public Notification CreateNotification()
    {
        // After the first build, later calls skip channel setup and return the same object, even
        // if Builder has been changed since.
        if (_notification is not null)
            return _notification;

        var channel = new NotificationChannel(NotificationChannelId, _foregroundServiceName, NotificationImportance.High);
        channel.SetShowBadge(false);
        _notificationManager?.CreateNotificationChannel(channel);
        var mainActivityIntent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));

        // Recent Android versions require Immutable on pending intents. UpdateCurrent makes a
        // repeated request with request code 0 reuse the existing intent and update its extras.
        var pendingIntentFlag = (int)(PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        var pendingIntent = PendingIntent.GetActivity(global::Android.App.Application.Context, 0, mainActivityIntent, (PendingIntentFlags)pendingIntentFlag);

        _notification = Builder?
            .SetOngoing(true)?
            .SetVisibility((int)NotificationVisibility.Public)?
            .SetSilent(true)?
            .SetSubText(_localizer.GetString("AndroidForegroundService_Notification_Disconnected"))?
            .SetSmallIcon(Resource.Drawable.naw_appicon_notif)?
            .SetChannelId(NotificationChannelId)?
            .SetStyle(new NotificationCompat.BigTextStyle().BigText(_localizer.GetString(_widgetContentTextProvider.GetContentText(null))))?
            .SetContentIntent(pendingIntent)?
            .SetShowWhen(false)?
            .SetForegroundServiceBehavior(NotificationCompat.ForegroundServiceImmediate)?
            .Build();

        return _notification;
    }

    public void RefreshNotification(Notification notification)
    {
        // Posting is skipped when no notification manager was found or CreateNotification has not
        // run yet. This means refreshes only happen after the channel has been set up.
        if (_notificationManager is null || _notification is null)
            return;

        _notificationManager.Notify(NotificationId, notification);
    }
    #endregion Methods
}
