/*
 * Handles the deep link opened from the connect-to-app reminder notification by starting the
 * hearing fitness flow. A true result means this action took the link; false means it did not
 * match and was left alone.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;

public class ConnectToAppReminderDeepLinkAction : IDeepLinkAction
{
    private IHearingFitnessFlow _hearingFitnessFlow;

    public ConnectToAppReminderDeepLinkAction(IHearingFitnessFlow hearingFitnessFlow)
    {
        this._hearingFitnessFlow = hearingFitnessFlow;
    }
    
    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        // Only a NotificationIdDeepLinkParameter carrying ConnectToAppReminderId matches. Any
        // other parameter type, including null, fails the pattern test and returns false.
        if (parameters is NotificationIdDeepLinkParameter notificationParameter && (notificationParameter.Id == HearingFitnessNotificationId.ConnectToAppReminderId))
        {
            await _hearingFitnessFlow.StartAsync();
            return true;
        }

        return false;
    }
}
