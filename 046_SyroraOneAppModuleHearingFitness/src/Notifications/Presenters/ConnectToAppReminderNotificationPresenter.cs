/*
 * Shows a connect-to-app reminder to users who granted the reminder consent, count as new or
 * active, and were in hearing fitness three times in the last week. The time it was last shown is
 * stored in preferences under one key, and a second showing on the same calendar day is skipped.
 * The reminder is held back while the counters sync date is less than 23 hours old. A recent sync
 * also deletes the stored key, so a later check that finds a stale sync can show the reminder
 * again.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;

internal class ConnectToAppReminderNotificationPresenter : IHearingFitnessNotificationPresenter
{
    private const string NotificationWasPresentedKey =
        "HearingFitness_ConnectToAppReminderNotification_WasPresented";

    private readonly IHearingFitnessUserActivityTracker _activityTracker;
    private readonly ILocalNotificationService _localNotificationService;
    private readonly IPreferencesWrapper _preferences;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ICountersSynchronizationDateProvider _synchronizationDateProvider;
    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;

    /// <summary>
    /// This is the window in which a counters sync counts as recent. A sync at 08:00 checked at
    /// 18:00 is 10 hours old and blocks the reminder; a sync 25 hours old does not.
    /// </summary>
    private readonly TimeSpan _lastHearingFitnessEntryTimeout = TimeSpan.FromHours(23);

    public ConnectToAppReminderNotificationPresenter(IHearingFitnessUserActivityTracker activityTracker,
        ILocalNotificationService localNotificationService, IPreferencesWrapper preferences,
        IDateTimeProvider dateTimeProvider, ICountersSynchronizationDateProvider synchronizationDateProvider, 
        IConsentStorage consentStorage, IConsentDefinitionProvider consentDefinitionProvider)
    {
        _activityTracker = activityTracker;
        _localNotificationService = localNotificationService;
        _preferences = preferences;
        _dateTimeProvider = dateTimeProvider;
        _synchronizationDateProvider = synchronizationDateProvider;
        _consentStorage = consentStorage;
        _consentDefinitionProvider = consentDefinitionProvider;
    }

    /// <summary>
    /// False, so the hub runs this presenter even when the app is in the background and the
    /// counters sync is stale.
    /// </summary>
    public bool CountersSyncNeeded => false;

    public async Task PresentIfNeeded()
    {
        var isConsentGranted =
            await NotificationPresentersUtils.IsConsentGrantedAsync(_consentStorage,
                _consentDefinitionProvider.HfConnectionReminderNotificationConsent);
            if (!isConsentGranted) return;
        if (!NotificationPresentersUtils.IsNewOrActiveUser(_activityTracker) ||
            !_activityTracker.WasInHfThreeTimesInLastWeek) return;

        // DateTime.MaxValue is returned when nothing is stored. Its date never equals today, so
        // the first check goes on.
        var wasPresentedDate =
            _preferences.Get(NotificationWasPresentedKey, DateTime.MaxValue);
            if (wasPresentedDate.Date == _dateTimeProvider.GetCurrent().Date) return;

        var lastCountersCalculatedDate = _synchronizationDateProvider.GetValue();
        var lastStreamInBackgroundDateExists =
            lastCountersCalculatedDate.HasValue &&
            _dateTimeProvider.GetCurrent() - lastCountersCalculatedDate.Value < _lastHearingFitnessEntryTimeout;
            if (lastStreamInBackgroundDateExists)
            {
                // Clears the stored date. The same-day check runs first, so this only happens on
                // days the reminder has not been shown yet.
                _preferences.RemoveKey(NotificationWasPresentedKey);
                return;
            }

             _localNotificationService.DisplayNotification(new ConnectToAppReminderNotificationModel());
            _preferences.Set(NotificationWasPresentedKey, _dateTimeProvider.GetCurrent());
    }
}
