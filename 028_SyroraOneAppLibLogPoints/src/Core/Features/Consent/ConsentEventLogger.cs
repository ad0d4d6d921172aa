/*
 * Turns a change to a local consent into a LocalConsentChangeEvent and passes it to the analytics
 * tracker, which is given at construction.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Consent.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using ConsentStatus = Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models.ConsentStatus;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Consent;

internal sealed class ConsentEventLogger : IConsentEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    /// <summary>
    /// Supplies the consent definition that is attached to every event this logger sends.
    /// </summary>
    private readonly IConsentDefinitionProvider _consentProvider;

    public ConsentEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    /// <summary>
    /// The anonymous consent definition is read from the provider on each call and is not cached in
    /// the constructor, so each event carries whatever the provider returns at that moment.
    /// </summary>
    public void LogLocalConsentChangeEvent(string localConsentType, ConsentStatus consentStatus)
    {
        var consentChangeEvent = new LocalConsentChangeEvent(
            _consentProvider.AnonymousDataConsent,
            localConsentType,
            consentStatus
        );

        // Sending is left entirely to the tracker, and this method returns nothing about the
        // outcome.
        _godzillaAnalytics.TrackEvent(consentChangeEvent);
    }
}
