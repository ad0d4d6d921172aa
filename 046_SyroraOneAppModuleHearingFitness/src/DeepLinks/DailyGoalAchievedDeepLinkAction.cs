/*
 * Reacts to the daily-goal-achieved notification deep link by starting the hearing fitness flow,
 * and reports through its boolean result whether it handled the link.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;

internal class DailyGoalAchievedDeepLinkAction : IDeepLinkAction
{
    private readonly IHearingFitnessFlow _hearingFitnessFlow;

    public DailyGoalAchievedDeepLinkAction(IHearingFitnessFlow hearingFitnessFlow)
    {
        _hearingFitnessFlow = hearingFitnessFlow;
    }

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        // True is returned only after StartAsync completes, so an exception from the flow
        // propagates instead of being reported as success.
        if (parameters is NotificationIdDeepLinkParameter notificationParameter && (notificationParameter.Id == HearingFitnessNotificationId.DailyGoalAchievedId))
        {
            await _hearingFitnessFlow.StartAsync();
            return true;
        }
        return false;
    }
}
