namespace Galmeria.Phoenix.CommonUI.NotificationCenter;

/// <summary>
/// Provides communication between Notification Services and concrete Notification Center.
/// </summary>
public interface INotificationCenter
{
    /// <summary>
    /// Showns new notification.
    /// </summary>
    /// <param name="notificationRequest"><see cref="NotificationRequest"/>.</param>
    void PushNotification(NotificationRequest notificationRequest);

    /// <summary>
    /// Removes notification with given id.
    /// </summary>
    /// <param name="notificationId">Notification Guid id.</param>
    void RemoveNotification(string notificationId);
}
