namespace Syrora.OneApp.Module.Contracts.InAppNotifications;

public interface IInAppNotificationsFacade : IModuleFacade
{
  /// <summary>
  /// Opens the message with this id (a notification's deep link carries it).
  /// </summary>
  Task Start(Guid notificationId);
}
