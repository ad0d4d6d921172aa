namespace Syrora.OneApp.Module.Contracts.InAppNotifications;

public interface IInAppNotificationsFacade : IModuleFacade
{
}
