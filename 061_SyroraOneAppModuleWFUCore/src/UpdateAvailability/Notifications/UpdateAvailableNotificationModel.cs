/*
 * Notification model for an available update that carries the application's full name; its id and
 * logging identifier are constants shared by every instance.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

public record UpdateAvailableNotificationModel(string ApplicationFullName) : INotificationModel
{
    public Guid NotificationId => WfuNotificationId.WfuUpdateAvailableNotificationId;
    public string LogPointNotificationIdentifier => NotificationLoggingTypes.WfuUpdateAvailable;
}
