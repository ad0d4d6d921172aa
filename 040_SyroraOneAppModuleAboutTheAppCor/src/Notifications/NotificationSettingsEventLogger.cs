/*
 * Records the user's hearing-fitness notification consent settings as one analytics event when the
 * app is ready. Start wraps TrackEvent in Observable.FromAsync and subscribes, which runs the
 * three consent lookups and then a single log call. Dispose releases that subscription. Because
 * Start overwrites the field, each Start call begins a separate run.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.InAppNotification;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using ReactiveUI;

namespace Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

public sealed class NotificationSettingsEventLogger : IAppReadyService, IDisposable
{
    private readonly IInAppNotificationEventLogger _eventLogger;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;
    private readonly IConsentStorage _consentStorage;

    private IDisposable? _subscription;

    public NotificationSettingsEventLogger(IInAppNotificationEventLogger eventLogger, IConsentDefinitionProvider consentDefinitionProvider, IConsentStorage consentStorage)
    {
        _eventLogger = eventLogger;
        _consentDefinitionProvider = consentDefinitionProvider;
        _consentStorage = consentStorage;
    }

    public void Start()
    {
        _subscription = Observable
                       .FromAsync(TrackEvent)
                       .Subscribe();
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    private async Task TrackEvent()
    {
        // The three statuses are awaited one after another, not in parallel.
        ConsentStatus hfGoalAchievedConsentStatus = await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.HfGoalAchievedNotificationConsent);
        ConsentStatus hfProgressSummaryConsentStatus = await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.HfProgressSummaryNotificationConsent);
        ConsentStatus hfConnectionReminderConsentStatus = await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.HfConnectionReminderNotificationConsent);

        // This flag comes from the goal-achieved consent and is true for either Granted or
        // Rejected; any other status gives false.
        bool hasOnlyUsageReminder = hfGoalAchievedConsentStatus is ConsentStatus.Granted or ConsentStatus.Rejected;

        // This flag is true only when the progress-summary consent is Granted.
        bool hasProgressSummary = hfProgressSummaryConsentStatus == ConsentStatus.Granted;

        // This flag comes from the connection-reminder consent and is true only when that consent
        // is Granted.
        bool hasGoalReached = hfConnectionReminderConsentStatus == ConsentStatus.Granted;

        _eventLogger.LogNotificationSettingsEvent(hasOnlyUsageReminder, hasProgressSummary, hasGoalReached);
    }
}
