/*
 * Handles taps on the ongoing-visit notification's mute or unmute action by toggling the visit's
 * audio publishing, and reports whether the deep-link parameter was one it handles.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

public class RemoteVisitNotificationDeepLinkAction : IDeepLinkAction
{
    private readonly IVonageService _vonageService;

    public RemoteVisitNotificationDeepLinkAction(IVonageService vonageService)
    {
        _vonageService = vonageService;
    }

    public Task<bool> ExecuteIfApplicable(DeepLinkParameter? parameters)
    {
        if (parameters is NotificationActionDeepLinkParameter notificationActionParameter)
        {
            if (notificationActionParameter.ActionId ==
                RemoteVisitNotificationActions.MuteVisitAction ||
                notificationActionParameter.ActionId == 
                RemoteVisitNotificationActions.UnmuteVisitAction)
            {
                // Both identifiers toggle rather than set the flag, so a tap flips whatever the
                // current state is; for example, with publishing on, either tap turns it off.
                _vonageService.IsAudioPublishingEnabled =
                    !_vonageService.IsAudioPublishingEnabled;
                return Task.FromResult(true);
            }
        }
        return Task.FromResult(false);
    }
}
