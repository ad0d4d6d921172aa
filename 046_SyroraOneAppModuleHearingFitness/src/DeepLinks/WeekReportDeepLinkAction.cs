/*
 * Handles deep links from the week report notification by opening the wear-time flow on a week
 * range. Any other parameter type or notification id returns false with no side effect, so other
 * actions can be tried.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;
using Syrora.OneApp.Lib.UI.Core.Enums;

namespace Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;

internal class WeekReportDeepLinkAction : IDeepLinkAction
{
    private readonly IWearingTimeFlow _wearingTimeFlow;

    public WeekReportDeepLinkAction(IWearingTimeFlow wearingTimeFlow)
    {
        _wearingTimeFlow = wearingTimeFlow;
    }

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        if (parameters is not NotificationIdDeepLinkParameter deepLinkParam || deepLinkParam.Id != HearingFitnessNotificationId.WeekReportId)
        {
            return false;
        }

        // Awaiting means true is returned only after StartAsync completes; an exception propagates
        // instead of returning.
        await _wearingTimeFlow.StartAsync(new WearTimeInitializationParameter(DateRangeType.Week));

        return true;
    }
}
