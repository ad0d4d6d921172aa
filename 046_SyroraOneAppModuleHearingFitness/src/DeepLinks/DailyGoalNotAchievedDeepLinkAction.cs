/*
 * Handles deep links from the two daily-goal-not-achieved notifications, for three and for six
 * days in a row, by starting the daily goal flow.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;

internal class DailyGoalNotAchievedDeepLinkAction : IDeepLinkAction
{
    private readonly IDailyGoalFlow _dailyGoalFlow;

    public DailyGoalNotAchievedDeepLinkAction(IDailyGoalFlow dailyGoalFlow)
    {
        _dailyGoalFlow = dailyGoalFlow;
    }

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        // Both notification ids lead to the same action. Any other id or parameter type returns
        // false without touching the flow.
        if (parameters is NotificationIdDeepLinkParameter notificationParameter && (notificationParameter.Id == HearingFitnessNotificationId.DailyGoalNotAchieved3DaysInRowId || notificationParameter.Id == HearingFitnessNotificationId.DailyGoalNotAchieved6DaysInRowId))
        {
            // StartAsync is given null as its only argument; how the flow treats that is decided
            // inside IDailyGoalFlow.
            await _dailyGoalFlow.StartAsync(null);
            return true;
        }
        return false;
    }
}
