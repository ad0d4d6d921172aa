/*
 * Builds anonymous analytics events from background life time and performance measurements and
 * hands them to the analytics tracker. Background events are tracked at once on the calling
 * thread. Performance events first go through the validator asynchronously, and only those it
 * accepts are tracked. Both kinds read the anonymous data consent from the consent provider at the
 * moment the event is created, not when it is tracked.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice.Models;
using Syrora.OneApp.Lib.LogPoints.Features.MobileDevice.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Features.MobileDevice;

/// <summary>
/// Turns the phone's background life time and the app's performance measurements into anonymous analytics events;
/// a performance event whose action type the capability's blacklist names is not sent.
/// </summary>
internal sealed class MobileDeviceEventLogger : IMobileDeviceEventLogger
{
    private readonly IDataEventAnalytics _dataEventAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;
    private readonly IApplicationPerformanceEventValidator _performanceEventValidator;

    public MobileDeviceEventLogger(IDataEventAnalytics dataEventAnalytics, IConsentDefinitionProvider consentProvider,
        IApplicationPerformanceEventValidator performanceEventValidator)
    {
        _dataEventAnalytics = dataEventAnalytics;
        _consentProvider = consentProvider;
        _performanceEventValidator = performanceEventValidator;
    }

    public void LogBackgroundLifeTimeEvent(double backgroundLifeTimeSec, int batteryLevel, bool? isLowPowerModeEnabled, string bucket,
        bool isBackgroundRefreshEnabled, bool isKilled) =>
        _dataEventAnalytics.TrackEvent(new BackgroundLifeTimeEvent(_consentProvider.AnonymousDataConsent, backgroundLifeTimeSec, batteryLevel,
            isLowPowerModeEnabled, bucket, isBackgroundRefreshEnabled, isKilled));

    /// <summary>
    /// The validation task is discarded, so this method returns at once. The caller gets no result
    /// or exception from validation or tracking.
    /// </summary>
    public void SendApplicationPerformanceEvent(string actionType, double elapsedMilliseconds, params PerformanceStep[] steps)
    {
        var performanceEvent = new ApplicationPerformanceEvent(_consentProvider.AnonymousDataConsent, actionType, elapsedMilliseconds, steps);
        _ = SendIfValidAsync(performanceEvent);
    }

    private async Task SendIfValidAsync(ApplicationPerformanceEvent performanceEvent)
    {
        // A false result drops the event silently, and nothing is tracked in its place.
        if (await _performanceEventValidator.Validate(performanceEvent))
            _dataEventAnalytics.TrackEvent(performanceEvent);
    }
}
