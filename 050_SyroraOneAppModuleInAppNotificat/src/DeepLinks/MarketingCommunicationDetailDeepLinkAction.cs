/*
 * Handles a deep link that carries a notification id. It refreshes the marketing messages, looks
 * the id up in the refreshed list and starts the in-app notification flow for it only when the id
 * is found. It returns true only in that case, and false for any other parameter type or an
 * unknown id.
 */
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.Contracts.InAppNotifications;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

namespace Syrora.OneApp.Module.InAppNotifications.Core.DeepLinks;

public class MarketingCommunicationDetailDeepLinkAction(IInAppNotificationsFacade inAppNotificationsFacade, IMarketingCommunicationService marketingCommunicationService)
    : IDeepLinkAction
{
    private readonly IInAppNotificationsFacade _inAppNotificationsFacade = inAppNotificationsFacade;
    private readonly IMarketingCommunicationService _marketingCommunicationService = marketingCommunicationService;

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter? parameters)
    {
        if (parameters is NotificationIdDeepLinkParameter notificationIdDeepLinkParameter)
        {
            // The refresh runs before the lookup, so a message published since the last fetch can
            // still be matched.
            await _marketingCommunicationService.RefreshNotifications();

            MarketingCommunicationMessage? inAppNotification = _marketingCommunicationService.MarketingCommunicationMessages.FirstOrDefault(n => n.Id == notificationIdDeepLinkParameter.Id);

            // An id that is not in the refreshed list ends here, and Start is not called.
            if (inAppNotification is null)
            {
                return false;
            }

            await _inAppNotificationsFacade.Start(notificationIdDeepLinkParameter.Id);
            return true;
        }

        return false;
    }
}
