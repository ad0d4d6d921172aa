namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications;

/// <summary>
/// Check CanShowPermissionRationale first and show the rationale when it returns true, before
/// calling RequestNotificationPermission.
/// </summary>
public interface INotificationPermission
{
    /// <summary>
    ///     Gets the permission state of the application to send notifications.
    /// </summary>
    /// <returns>
    ///     <c>true</c> when permission is granted,
    ///     <c>false</c> when permission is denied.
    /// </returns>
    Task<bool> IsNotificationPermissionGranted();

    /// <summary>
    ///     Indicates whether previously requested permission have been denied and the OS
    ///     forces showing the rationale before asking for permission again.
    /// </summary>
    /// <returns>
    ///     <c>true</c> when <see cref="ShowPermissionRationale" /> should be called
    ///     before calling <see cref="RequestNotificationPermission" /> to conform to
    ///     the OS' rules for asking for permission after denial,
    ///     <c>false</c> when no rationale needs to be shown before requesting permission.
    /// </returns>
    bool CanShowPermissionRationale();

    /// <summary>
    ///     Shows the permission rationale to the user.
    ///     This is intended to be a wrapper to Android's "ShowRequestPermissionRationale".
    ///     Check the documentation for the permission being requested to determine the intent
    ///     the system expects your app to pass to the activity.
    ///     This may be a no-op on some platforms.
    /// </summary>
    void ShowPermissionRationale();

    /// <summary>
    ///     Request permission to send notifications.
    ///     This requests permission from user.
    ///     Don't call this multiple times.
    /// </summary>
    /// <returns>
    ///     <c>true</c> when the notification permission is granted,
    ///     <c>false</c> when permission is denied.
    /// </returns>
    Task<bool> RequestNotificationPermission();
}
