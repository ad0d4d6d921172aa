/*
 * Contract for showing, updating and removing local notifications; removal needs only the
 * notification's Guid.
 */
namespace Syrora.OneApp.Lib.UI.Core.Notifications;

public interface ILocalNotificationService
{
    void DisplayNotification<TModel>(TModel notificationModel)
        where TModel : INotificationModel;

    void UpdateNotification<TModel>(TModel notificationModel)
        where TModel : INotificationModel;

    void RemoveNotification(Guid notificationId);
}
