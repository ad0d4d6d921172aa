/*
 * Handles deep links from the progress feedback notification by starting the hearing fitness flow.
 * It returns false with no side effect for any other parameter type or id.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;

internal class ProgressFeedbackDeepLinkAction : IDeepLinkAction
{
    private readonly IHearingFitnessFlow _hearingFitnessFlow;

    public ProgressFeedbackDeepLinkAction(IHearingFitnessFlow hearingFitnessFlow)
    {
        _hearingFitnessFlow = hearingFitnessFlow;
    }

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        if (parameters is not NotificationIdDeepLinkParameter deepLinkParam || deepLinkParam.Id != HearingFitnessNotificationId.ProgressFeedbackId)
        {
            return false;
        }

        // True is returned only after StartAsync completes; an exception propagates instead.
        await _hearingFitnessFlow.StartAsync();

        return true;
    }
}
