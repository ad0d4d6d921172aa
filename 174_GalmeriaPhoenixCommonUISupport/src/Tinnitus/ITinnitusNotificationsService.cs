/*
 * Requests tinnitus notifications for a fitting session and instance, either several kinds at once
 * through params or a single kind.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Tinnitus
{
  public interface ITinnitusNotificationsService
  {
    void RequestNotifications(string fittingSessionId, string instance, params TinnitusNotificationKind[] notificationKinds);
    void RequestNotification(string fittingSessionId, string instance, TinnitusNotificationKind notificationKind);
  }
}
