/*
 * Opens hearing fitness onboarding when the invitation notification deep link arrives, and returns
 * true once the onboarding call completes.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;

internal class InvitationToHearingFitnessDeepLinkAction : IDeepLinkAction
{
    private readonly IOnboardingFlow _onboardingFlow;

    public InvitationToHearingFitnessDeepLinkAction(IOnboardingFlow onboardingFlow)
    {
        _onboardingFlow = onboardingFlow;
    }

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        if (parameters is NotificationIdDeepLinkParameter notificationParameter && (notificationParameter.Id == HearingFitnessNotificationId.InvitationToHFId))
        {
            // Whether onboarding is actually shown is left to StartIfNeededAsync. This action
            // returns true for the matching id either way, and passes a fresh CompletionHandler on
            // each call.
            await _onboardingFlow.StartIfNeededAsync(new CompletionHandler());
            return true;
        }

        return false;
    }
}
