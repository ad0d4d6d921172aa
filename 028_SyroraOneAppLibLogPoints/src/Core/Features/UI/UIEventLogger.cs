/*
 * Turns UI log calls into analytics events. Each method builds a theme event or a screen-entrance
 * event, using the anonymous-data consent read from the provider at call time, and passes it
 * straight to the tracker. The methods share only the injected services, so they can be called in
 * any order.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models;
using Syrora.OneApp.Lib.LogPoints.Core.Features.UI.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.UI;

internal sealed class UIEventLogger : IUIEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public UIEventLogger(
        IDataEventAnalytics godzillaAnalytics,
        IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    public void LogThemeEvent(AppThemeType appThemeType, OsThemeType osThemeType, ThemeEventTriggerSource themeEventTriggerSource)
    {
        var themeEvent = new ThemeEvent(_consentProvider.AnonymousDataConsent, appThemeType, osThemeType, themeEventTriggerSource);
        _godzillaAnalytics.TrackEvent(themeEvent);
    }
    /// <summary>
    /// The types and the counter pass through unchanged, and ScreenEntranceEvent derives the names
    /// and IDs. A null current type fails there when its Name is read.
    /// </summary>
    public void SendScreenEntranceEvent(Type current, Type? previous, int entranceCounter)
    {
        var userLoggedInEvent = new ScreenEntranceEvent(_consentProvider.AnonymousDataConsent, current, previous, entranceCounter);
        _godzillaAnalytics.TrackEvent(userLoggedInEvent);
    }
}
