/*
 * Builds the PendingIntent that opens the app when a notification or one of its buttons is tapped.
 * The constructor takes the package's launch intent and adds the notification id and logging
 * identifier as deeplink extras. WithAction optionally adds an action id, and Build wraps the
 * intent.
 */
using System;
using Android.App;
using Android.Content;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplinks;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.UI.Notifications;

public sealed class NotificationIntentBuilder
{
    private readonly INotificationModel _notificationModel;
    private readonly Context? _appContext;
    private readonly IDeeplinkKeys _deeplinkKeys;
    private readonly Intent? _notificationIntent;
    private object? _actionId;

    public NotificationIntentBuilder(INotificationModel notificationModel, Context? appContext, IDeeplinkKeys deeplinkKeys)
    {
        _notificationModel = notificationModel;
        _appContext = appContext;
        _deeplinkKeys = deeplinkKeys;

        // If the context is null, this intent stays null and Build returns null.
        _notificationIntent = _appContext?.PackageManager?.GetLaunchIntentForPackage(_appContext?.PackageName ?? AppInfo.Current.PackageName);

        _notificationIntent?.AddCategory(Intent.CategoryLauncher);
        _notificationIntent?.SetAction(Intent.ActionMain);
        // The Guid is stored as a string extra.
        _notificationIntent?.PutExtra(_deeplinkKeys.IdKey, notificationModel.NotificationId.ToString());
        _notificationIntent?.PutExtra(_deeplinkKeys.LoggingTypeKey, notificationModel.LogPointNotificationIdentifier);
    }

    public NotificationIntentBuilder WithAction(NotificationAction action)
    {
        _notificationIntent?.PutExtra(_deeplinkKeys.ActionKey, action.ActionId);
        // Setting this also changes the request code Build uses.
        _actionId = action.ActionId;
        return this;
    }

    /// <summary>
    /// Returns null when there is no context or the package has no launch intent. The request code
    /// is the NotificationId hash, combined with the action id when an action is set.
    /// </summary>
    public PendingIntent? Build()
    {
        if (_appContext == null || _notificationIntent == null)
        {
            return null;
        }

        // Android treats PendingIntents with the same request code and intent as one and only
        // replaces their extras under UpdateCurrent. Distinct codes therefore keep each action's
        // extras separate from the content intent's. Immutable is required for PendingIntents on
        // Android 12 and later.
        return PendingIntent.GetActivity(
            _appContext,
            _actionId == null
                ? _notificationModel.NotificationId.GetHashCode()
                : HashCode.Combine(_notificationModel.NotificationId, _actionId),
            _notificationIntent,
            PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent)!;
    }
}
