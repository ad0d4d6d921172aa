using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

namespace Syrora.OneApp.Lib.LogPoints;

/// <summary>
/// Sends events and changes the analytics target country.
/// </summary>
internal interface IAnalyticsCore
{
    /// <summary>
    /// See <see cref="IDataEventAnalytics.TrackEvent"/>
    /// </summary>
    void TrackEvent(OneAppBaseEvent analyticsEvent);

    /// <summary>
    /// Allows for updating target country for analytics
    /// </summary>
    /// <param name="targetCountry">Capability region ISO 3166-2 two letter country code (http://en.wikipedia.org/wiki/ISO_3166)</param>
    void ChangeTargetCountry(string targetCountry);
}
