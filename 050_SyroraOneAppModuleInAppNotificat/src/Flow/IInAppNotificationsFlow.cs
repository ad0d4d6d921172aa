/*
 * Flow contract that adds navigation to a single message's details on top of the facade contract.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts.InAppNotifications;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Flow;

public interface IInAppNotificationsFlow : IInAppNotificationsFacade
{
    Task ShowDetailsAsync(MarketingCommunicationMessage message);
}
