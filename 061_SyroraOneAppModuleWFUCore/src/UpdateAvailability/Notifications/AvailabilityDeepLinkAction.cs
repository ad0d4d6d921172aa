/*
 * Handles a deep link that carries the update-available notification id by starting the WFU flow
 * through the facade. Any other parameter is left unhandled.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.Contracts.Wfu;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

internal class AvailabilityDeepLinkAction : IDeepLinkAction
{
    private readonly IWfuFacade _wfuFacade;

    public AvailabilityDeepLinkAction(IWfuFacade wfuFacade)
    {
        _wfuFacade = wfuFacade;
    }

    /// <summary>
    /// Returns true only after Start has completed. False reports that this action did not handle
    /// the link.
    /// </summary>
    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        if (parameters is NotificationIdDeepLinkParameter notificationParameter
            && notificationParameter.Id == WfuNotificationId.WfuUpdateAvailableNotificationId)
        {
            await _wfuFacade.Start(null);
            return true;
        }
        return false;
    }
}
