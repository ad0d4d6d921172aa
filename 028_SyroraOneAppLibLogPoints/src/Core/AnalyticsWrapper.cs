/*
 * Forwards initialization, target country changes and event tracking to an AnalyticsUniform
 * engine. The public constructor builds a LogPointsAnalytics from the settings provider; the
 * internal one accepts any AnalyticsUniform directly.
 */
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Core;

/// <summary>
/// Passes the app's analytics calls to the analytics engine.
/// </summary>
internal sealed class AnalyticsWrapper : IAnalyticsWrapper
{
    private readonly AnalyticsUniform _analytics;

    public AnalyticsWrapper(ISettingsProvider settingsProvider)
        : this(new LogPointsAnalytics(settingsProvider))
    {
    }

    internal AnalyticsWrapper(AnalyticsUniform analytics)
    {
        _analytics = analytics;
    }

    /// <summary>
    /// The engine's third Initialize argument is always false here; the optional telemetry data and
    /// logger pass through, null when omitted.
    /// </summary>
    public void Initialize(AnalyticsConfiguration configuration, string targetCountry, Dictionary<string, string>? optionalTelemetryData = null, ILogger? logger = null)
        => _analytics.Initialize(configuration, targetCountry, false, optionalTelemetryData, logger);

    public void ChangeTargetCountry(string targetCountry) => _analytics.ChangeTargetCountry(targetCountry);

    public void TrackEvent<TEvent>(TEvent @event) where TEvent : EventBase => _analytics.TrackEvent(@event);
}
