/*
 * Shows, updates and removes Android system notifications built from notification models. For a
 * model, GetNotification picks a registered Notification factory and gives it the model.
 * CreateNotification then makes sure the channel exists and builds the Android notification, with
 * a content intent and one intent per action from NotificationIntentBuilder. The Android
 * notification id is always the hash of the model's Guid NotificationId, so display, update and
 * removal must hash the same Guid. Each successful display also publishes the model's logging
 * identifier to subscribers.
 */
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplinks;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using AndroidContent = Android.Content;
using AndroidCanvas = Android.Graphics.Canvas;
using Bitmap = Android.Graphics.Bitmap;
using Rect = Android.Graphics.Rect;

namespace Syrora.OneApp.Lib.UI.Notifications;

public sealed class LocalNotificationService(
    AndroidContent.Context context,
    IDeeplinkKeys deeplinkKeys,
    IEnumerable<KeyValuePair<Type, Func<Notification>>> notificationModelFactories,
    IAppLogger<LocalNotificationService> logger)
    : ILocalNotificationService, ILocalNotificationRequestTracker, IAppStartService, IDisposable
{
    private readonly AndroidContent.Context? _appContext = context;
    private readonly IDeeplinkKeys _deeplinkKeys = deeplinkKeys;
    private readonly IEnumerable<KeyValuePair<Type, Func<Notification>>> _notificationModelFactories = notificationModelFactories;
    private readonly IAppLogger<LocalNotificationService> _logger = logger;
    /// <summary>
    /// Receives LogPointNotificationIdentifier after every display whose Notify call did not throw.
    /// Subscribe exposes it.
    /// </summary>
    private readonly ISubject<string> _notificationRequestsSubject = new Subject<string>();
    private readonly NotificationManager? _notificationManager = context?.GetSystemService(AndroidContent.Context.NotificationService) as NotificationManager;

    public static string DefaultGroupId => "Syrora.OneApp.Group";

    private static string DefaultGroupName => "GeneralGroup";

    /// <summary>
    /// Builds a new record on each access. Records compare by value, so every instance is equal.
    /// </summary>
    private static NotificationChannel DefaultChannel => new("Syrora.OneApp.GENERAL", "General");

    public void Start()
    {
        // Channel groups require API 26 or later.
        if (OperatingSystem.IsAndroidVersionAtLeast(28))
        {
            if (_notificationManager?.GetNotificationChannelGroup(DefaultGroupId) != null)
            {
                var channelGroup = new NotificationChannelGroup(DefaultGroupId, DefaultGroupName);

                _notificationManager.CreateNotificationChannelGroup(channelGroup);
            }
        }
        else if (_notificationManager?.GetNotificationChannel(DefaultChannel.ChannelId) != null)
        {
            using var channelGroup = new NotificationChannelGroup(DefaultGroupId, DefaultGroupName);

            _notificationManager.CreateNotificationChannelGroup(channelGroup);

            var channel = new Android.App.NotificationChannel(DefaultChannel.ChannelId, DefaultChannel.ChannelName, NotificationImportance.High);

            _notificationManager.CreateNotificationChannel(channel);
        }
    }

    public void DisplayNotification<TModel>(TModel notificationModel)
        where TModel : INotificationModel
    {
        _logger.LogOperationStarted();

        var notification = GetNotification(notificationModel);

        if (notification == null)
        {
            _logger.LogOperationEnded("Notification not found");
            return;
        }

        var androidNotification = CreateNotification(notificationModel, notification);

        if (androidNotification == null)
        {
            _logger.LogOperationEnded("Notification couldn't be created");
            return;
        }

        try
        {
            // The Guid is folded into a 32-bit hash because Notify takes an int id. Two different
            // Guids could share a hash and replace each other.
            _notificationManager?.Notify(notificationModel.NotificationId.GetHashCode(), androidNotification);

            _notificationRequestsSubject.OnNext(notificationModel.LogPointNotificationIdentifier);

            _logger.LogOperationEnded($"Notification '{notification.Title}' with id {notificationModel.NotificationId} displayed");
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e);
        }
    }

    public void UpdateNotification<TModel>(TModel notificationModel)
        where TModel : INotificationModel
    {
        _logger.LogOperationStarted();

        var notification = GetNotification(notificationModel);

        // An update is applied only while a notification with the same hashed id is still active.
        // Otherwise nothing is posted.
        var existingNotification = _notificationManager?
            .GetActiveNotifications()?
            .Find(n => n.Id == notificationModel.NotificationId.GetHashCode())?
            .Notification;

        if (existingNotification == null || notification == null)
        {
            _logger.LogOperationEnded("Notification not found");
            return;
        }

        var androidNotification = CreateNotification(notificationModel, notification);

        if (androidNotification == null)
        {
            _logger.LogOperationEnded("Notification couldn't be created");
            return;
        }

        _notificationManager?.Notify(notificationModel.NotificationId.GetHashCode(), androidNotification);
        _logger.LogOperationEnded($"Notification '{notification.Title}' updated successfully");
    }

    public void RemoveNotification(Guid notificationId)
    {
        _logger.LogOperationStarted();

        // Must hash the same Guid passed to DisplayNotification, or no notification is cancelled.
        _notificationManager?.Cancel(notificationId.GetHashCode());

        _logger.LogOperationEnded($"Notification with id {notificationId} removed");
    }

    public void Dispose() => _notificationManager?.Dispose();

    private Android.App.Notification? CreateNotification<TModel>(TModel notificationModel, Notification<TModel> notification)
        where TModel : INotificationModel
    {
        if (_appContext == null)
        {
            return null;
        }

        // Notifications without their own channel use the shared default channel.
        var notificationChannel = notification.Channel ?? DefaultChannel;

        var androidNotificationChannel = _notificationManager?.GetNotificationChannel(notificationChannel.ChannelId);

        // Channels that do not exist yet are created with high importance.
        if (androidNotificationChannel == null)
        {
            var newChannel = new Android.App.NotificationChannel(
                    notificationChannel.ChannelId,
                    notificationChannel.ChannelName,
                    NotificationImportance.High)
                { };

            _notificationManager?.CreateNotificationChannel(newChannel);
        }

        using var builder =
            new NotificationCompat.Builder(_appContext, notificationChannel.ChannelId);

        // GetIdentifier looks up a drawable by name in the app package. If Resources is null, 0 is
        // used.
        var iconResId = _appContext.Resources?.GetIdentifier(notification.IconName, "drawable", _appContext.PackageName) ?? 0;
        builder.SetSmallIcon(iconResId);

        if (!string.IsNullOrEmpty(notification.LargeIconName))
        {
            var largeIconResId = _appContext.Resources?.GetIdentifier(notification.LargeIconName, "drawable", _appContext.PackageName) ?? 0;
            var largeIconDrawable = AndroidX.Core.Content.ContextCompat.GetDrawable(_appContext, largeIconResId); 
            // The large icon drawable is drawn into an ARGB 8888 bitmap at its intrinsic size,
            // because SetLargeIcon takes a bitmap here.
            var largeIcon = Bitmap.CreateBitmap(largeIconDrawable.IntrinsicWidth, largeIconDrawable.IntrinsicHeight, Bitmap.Config.Argb8888);
            var canvas = new AndroidCanvas(largeIcon);
            largeIconDrawable.Bounds = new Rect(0, 0, canvas.Width, canvas.Height);
            largeIconDrawable.Draw(canvas);
            builder.SetLargeIcon(largeIcon);
        }

        // The title is parsed as HTML, so markup such as <b> is rendered.
        builder
            .SetGroup(DefaultGroupId)
            .SetCategory(Android.App.Notification.CategoryCall)
            .SetVisibility((int)NotificationVisibility.Public)
            .SetContentTitle(AndroidX.Core.Text.HtmlCompat.FromHtml(notification.Title, 0))
            .SetStyle(new NotificationCompat.BigTextStyle().BigText(notification.SubText))
            .SetOngoing(notification.IsOngoing)
            .SetAutoCancel(notification.IsAutoCancelEnabled);

        // A later SetStyle replaces the earlier style, so when ContentText is set it is shown
        // instead of SubText.
        if (notification.ContentText != null)
        {
            builder.SetStyle(new NotificationCompat.BigTextStyle().BigText(notification.ContentText));
        }

        // Sound and vibration flags are combined bitwise. With both disabled, 0 is passed and
        // neither default applies.
        var defaultFlags = 0;
        if (notification.IsDefaultSoundEnabled)
        {
            defaultFlags |= (int)NotificationDefaults.Sound;
        }

        if (notification.IsDefaultVibrateEnabled)
        {
            defaultFlags |= (int)NotificationDefaults.Vibrate;
        }

        builder.SetDefaults(defaultFlags);

        var intent = new NotificationIntentBuilder(notificationModel, _appContext, _deeplinkKeys)
            .Build();

        // Set default notification action (when clicked)
        builder.SetContentIntent(intent);

        foreach (var notificationAction in notificationModel.Actions)
        {
            // When no text is registered for an action, its id is shown wrapped in dollar signs.
            // For example, id reply gives the label $reply$.
            notification.ActionTexts.TryGetValue(notificationAction.ActionId, out var actionText);

            // Each action gets its own builder and intent, so its extras and request code differ
            // from the content intent and from other actions.
            var pendingIntent = new NotificationIntentBuilder(notificationModel, _appContext, _deeplinkKeys)
                .WithAction(notificationAction)
                .Build();

            builder.AddAction(0, actionText ?? $"${notificationAction.ActionId}$", pendingIntent);
        }

        return builder.Build();
    }

    /// <summary>
    /// Takes the first factory whose key type is assignable to TModel and calls it, so each call
    /// builds a new Notification instance.
    /// </summary>
    private Notification<TModel>? GetNotification<TModel>(TModel notificationModel)
        where TModel : INotificationModel
    {
        var notification = _notificationModelFactories
            .FirstOrDefault(f => f.Key.IsAssignableTo(typeof(TModel))).Value?.Invoke();

        {
            // If the result is not a Notification<TModel>, or no factory matched, null is returned
            // and the caller logs that the notification was not found.
            if (notification is Notification<TModel> x)
            {
                x.HandleModel(notificationModel);
                return x;
            }

            return null;
        }
    }

    public IDisposable Subscribe(IObserver<string> observer) => _notificationRequestsSubject.Subscribe(observer);
}
