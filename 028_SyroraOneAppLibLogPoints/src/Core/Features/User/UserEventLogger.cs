/*
 * Turns user log calls into tracked analytics events. Each method builds its event with the
 * anonymous-data consent read from the provider at call time and hands it to the tracker. No state
 * is kept between calls.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.User;
using Syrora.OneApp.Lib.LogPoints.Core.Features.User.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.User;

internal sealed class UserEventLogger : IUserEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public UserEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    public void LogUserLoggedInEvent(bool userLoggedIn)
    {
        var userLoggedInEvent = new UserLoggedInEvent(_consentProvider.AnonymousDataConsent, userLoggedIn);
        _godzillaAnalytics.TrackEvent(userLoggedInEvent);
    }

    /// <summary>
    /// Reuses the same consent and tracker path as the login event. Only the event type and its
    /// single flag differ.
    /// </summary>
    public void LogConsumerSupportEmailClicked(bool logsAttached)
    {
        var userLoggedInEvent = new ConsumerSupportEmailClickedEvent(_consentProvider.AnonymousDataConsent, logsAttached);
        _godzillaAnalytics.TrackEvent(userLoggedInEvent);
    }
}
