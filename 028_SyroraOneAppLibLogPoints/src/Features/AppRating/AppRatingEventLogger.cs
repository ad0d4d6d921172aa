using Syrora.OneApp.Lib.LogPoints.Contracts.Features.AppRating;
using Syrora.OneApp.Lib.LogPoints.Features.AppRating.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Features.AppRating;

/// <summary>
/// Sends the app rating prompt request as an anonymous analytics event, carrying the anonymous-data consent current
/// at call time.
/// </summary>
internal sealed class AppRatingEventLogger : IAppRatingEventLogger
{
    private readonly IDataEventAnalytics _dataEventAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public AppRatingEventLogger(IDataEventAnalytics dataEventAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _dataEventAnalytics = dataEventAnalytics;
        _consentProvider = consentProvider;
    }

    public void LogAppRatingPromptRequestedEvent() =>
        _dataEventAnalytics.TrackEvent(new AppRatingRequestedEvent(_consentProvider.AnonymousDataConsent));
}
