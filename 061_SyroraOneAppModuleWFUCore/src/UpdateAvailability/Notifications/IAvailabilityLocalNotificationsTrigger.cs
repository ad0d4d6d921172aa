/*
 * Exposes only the dismissal of an update availability local notification.
 */
namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

public interface IAvailabilityLocalNotificationsTrigger
{
    void DismissNotification();
}
