/*
 * Each method wraps its arguments, with the provider's AnonymousDataConsent read at call time, in
 * one hearing aids event and passes it to TrackEvent. No state is kept between calls.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.LogPoints.Core;
using Syrora.OneApp.Lib.LogPoints.Features.HearingAids.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Features.HearingAids;

/// <summary>
/// Sends the hearing aids events (battery notifications and state, keep-alive, tap call control), each carrying the
/// anonymous-data consent current at call time.
/// </summary>
internal sealed class HearingAidsEventLogger : IHearingAidsEventLogger
{
    private readonly IDataEventAnalytics _dataEventAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public HearingAidsEventLogger(IDataEventAnalytics dataEventAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _dataEventAnalytics = dataEventAnalytics;
        _consentProvider = consentProvider;
    }

    /// <summary>
    /// The contracts ToggleState is copied field by field into the Core ToggleState that the event
    /// stores, in the order low battery, ten, twenty, thirty and fifty percent. A field added to
    /// one type must be added here too.
    /// </summary>
    public void LogBatteryNotificationEvent(BatteryNotificationsTriggeredBy triggeredBy, ToggleState toggle) =>
        _dataEventAnalytics.TrackEvent(new BatteryNotificationEvent(_consentProvider.AnonymousDataConsent, triggeredBy,
            new Core.Features.HearingAids.Models.ToggleState(toggle.LowBattery, toggle.TenPercent, toggle.TwentyPercent, toggle.ThirtyPercent, toggle.FiftyPercent)));

    /// <summary>
    /// The side is taken from the data record and converted with MapToGodzilla. The whole record is
    /// also handed to the event, which copies its battery fields.
    /// </summary>
    public void LogBatteryStateChangedEvent(BatteryStateChangedEventData batteryStateChangedEventData) =>
        _dataEventAnalytics.TrackEvent(new BatteryStateChangedEvent(_consentProvider.AnonymousDataConsent, batteryStateChangedEventData.Side.MapToGodzilla(),
            batteryStateChangedEventData));

    /// <summary>
    /// The flag and the trigger are passed through unchanged.
    /// </summary>
    public void LogKeepConnectionAliveStateEvent(bool keepConnectionAliveEnabled, KeepAliveTriggeredBy keepAliveTriggeredBy) =>
        _dataEventAnalytics.TrackEvent(new KeepConnectionAliveStateEvent(_consentProvider.AnonymousDataConsent, keepConnectionAliveEnabled, keepAliveTriggeredBy));

    public void LogTapCallControlStateEvent(bool compatibleEndUserDevice, TapCallControlState tapCallControlState) =>
        _dataEventAnalytics.TrackEvent(new TapCallControlStateEvent(_consentProvider.AnonymousDataConsent, compatibleEndUserDevice, tapCallControlState));
}
