/*
 * On app launch and on each later call, reads whether each filtered battery notification consent
 * is granted and records it as Enabled or Disabled by its concrete type. It then marks the
 * threshold that the selected instruments' protocol lacks as NotAvailable. The resulting
 * ToggleState goes to the hearing aids event logger together with the trigger. Start runs one such
 * pass through an Rx subscription, which Dispose ends. The session state tracker is read during
 * each pass, so every log reflects the selection current at that moment.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Logpoints;

public sealed class BatteryNotificationsLogger : IBatteryNotificationsLogger, IAppReadyService, IDisposable
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IEnumerable<IToggleConsent> _batteryNotificationConsents;
    private readonly IHearingAidsEventLogger _eventLogger;

    /// <summary>
    /// Holds the subscription made by Start; it stays null until then, so calling Dispose before
    /// Start does nothing.
    /// </summary>
    private IDisposable? _initializationOperation;

    public BatteryNotificationsLogger(
        IEnumerable<IToggleConsent> toggleConsents,
        ISessionStateTracker sessionStateTracker,
        IHearingAidsEventLogger eventLogger)
    {
        _sessionStateTracker = sessionStateTracker;
        _eventLogger = eventLogger;

        // Deferred query: the filter runs again on every enumeration, so each logging pass
        // re-reads the Viabilities of the injected consents. The battery screen's warnings carry
        // Battery, the 20% one Settings.
        _batteryNotificationConsents = toggleConsents.Where(x => x.Viabilities.HasFlag(ToggleViabilities.Settings) || x.Viabilities.HasFlag(ToggleViabilities.Battery));
    }

    public void Start()
    {
        _initializationOperation = Observable.FromAsync(() => LogBatteryNotificationsChangedEventAsync(BatteryNotificationsTriggeredBy.AppLaunched))
                                             .Subscribe();
    }

    public void Dispose()
    {
        _initializationOperation?.Dispose();
    }

    public async Task LogBatteryNotificationsChangedEventAsync(BatteryNotificationsTriggeredBy batteryNotificationsTriggeredBy)
    {
        // Every slot starts empty. A threshold with no matching consent among the filtered ones is
        // logged as an empty string unless the protocol rule below sets it to NotAvailable.
        string lowBattery = string.Empty;
        string tenPercent = string.Empty;
        string twentyPercent = string.Empty;
        string thirtyPercent = string.Empty;
        string fiftyPercent = string.Empty;

        foreach (var bnc in _batteryNotificationConsents)
        {
            // Consents are awaited one after another in enumeration order, not concurrently.
            var isEnabled = await bnc.IsGrantedAsync();
            // A null result counts as not granted: null gives Disabled, true gives Enabled, false
            // gives Disabled.
            var isEnabledString = isEnabled != null && (bool)isEnabled ? "Enabled" : "Disabled";

            // Matching is by concrete type. A filtered consent of any other type is skipped, and
            // if two consents share a type the later one wins.
            switch (bnc)
            {
                case LowBatteryNotificationToggleConsent:
                    lowBattery = isEnabledString;
                    break;
                case TwentyPercentBatteryNotificationToggleConsent:
                    twentyPercent = isEnabledString;
                    break;
                case ThirtyPercentBatteryNotificationToggleConsent:
                    thirtyPercent = isEnabledString;
                    break;
                case FiftyPercentBatteryNotificationToggleConsent:
                    fiftyPercent = isEnabledString;
                    break;
                case TenPercentBatteryNotificationToggleConsent:
                    tenPercent = isEnabledString;
                    break;
            }
        }

        // The GATT protocol decides which threshold exists, as on the settings screen: it has no
        // low-battery warning, any other protocol has no 10% warning.
        bool isFromOtcProtocol = _sessionStateTracker.CurrentState
                                                        .SelectedHearingInstruments
                                                        .GetHearingAidProtocol() == Lib.Hal.Session.Contracts.HearingInstrument.HearingAidProtocol.GATT;

        // This runs after the loop, so NotAvailable overrides what the consent reported; for
        // example, a granted low-battery consent under GATT is still logged as NotAvailable.
        if (isFromOtcProtocol)
        {
            lowBattery = "NotAvailable";
        }
        else
        {
            tenPercent = "NotAvailable";
        }

        // Arguments are positional: low battery, 10%, 20%, 30%, 50%.
        var currentState = new ToggleState(lowBattery, tenPercent, twentyPercent, thirtyPercent, fiftyPercent);

        _eventLogger.LogBatteryNotificationEvent(batteryNotificationsTriggeredBy, currentState);
    }
}
