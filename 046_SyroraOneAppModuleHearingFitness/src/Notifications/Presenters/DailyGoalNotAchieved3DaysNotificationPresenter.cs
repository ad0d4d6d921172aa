/*
 * Shows a notification when the daily goal was missed on each of the last three days. It is
 * re-armed once a goal is achieved again and capped per calendar month. GetAchievedDailyGoals
 * returns one nullable result per day. True on any day clears the shown flag, and an unknown day
 * leaves everything unchanged. The shown flag in preferences limits the notification to one per
 * run of missed days, and a counter keyed by year and month limits how many runs are reported.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;

internal sealed class DailyGoalNotAchieved3DaysNotificationPresenter : IHearingFitnessNotificationPresenter
{
    /// <summary>
    /// This is the monthly cap. With 6 stored for this month, the notification shows and stores 7;
    /// after that, further runs of misses in the same month are not reported.
    /// </summary>
    private const int Max3PerMonth = 7;
    private const string NotificationWasPresentedKey =
        "HearingFitness_DailyGoalNotAchieved3DaysNotification_WasPresented";

    private const string NotificationMonthCounterKey =
        "HearingFitness_DailyGoalNotAchieved3DaysNotification_MonthCounter";

    private readonly ILocalNotificationService _localNotificationService;
    private readonly IWearTimeQuery _wearTimeQuery;
    private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;
    private readonly IPreferencesWrapper _preferences;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IWearTimeDailyGoalManager _wearTimeDailyGoalManager;
    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;

    public DailyGoalNotAchieved3DaysNotificationPresenter(ILocalNotificationService localNotificationService,
        IWearTimeQuery wearTimeQuery, IHearingFitnessUserActivityTracker hearingFitnessUserActivityTracker,
        IPreferencesWrapper preferences, IDateTimeProvider dateTimeProvider, IWearTimeDailyGoalManager wearTimeDailyGoalManager, 
        IConsentStorage consentStorage, IConsentDefinitionProvider consentDefinitionProvider)
    {
        _localNotificationService = localNotificationService;
        _wearTimeQuery = wearTimeQuery;
        _hearingFitnessUserActivityTracker = hearingFitnessUserActivityTracker;
        _preferences = preferences;
        _dateTimeProvider = dateTimeProvider;
        _wearTimeDailyGoalManager = wearTimeDailyGoalManager;
        _consentStorage = consentStorage;
        _consentDefinitionProvider = consentDefinitionProvider;
    }

    public bool CountersSyncNeeded => true;

    public async Task PresentIfNeeded()
    {
        var isConsentGranted =
            await NotificationPresentersUtils.IsConsentGrantedAsync(_consentStorage,
                _consentDefinitionProvider.HfGoalAchievedNotificationConsent);
        if (!isConsentGranted || !NotificationPresentersUtils.IsNewOrActiveUser(_hearingFitnessUserActivityTracker))
            return; //return and leave old users

        var achievedDailyGoals = await DailyGoalNotAchievedNotificationUtils.GetAchievedDailyGoals(3,
            _dateTimeProvider.GetCurrent(), _wearTimeQuery, _wearTimeDailyGoalManager,
            _hearingFitnessUserActivityTracker.FirstDailyGoalDate);

        // Year and month without zero padding. It is appended to the counter key, so each month
        // starts from 0 under a new key while older months' counters are no longer read.
        string currentYearMonth = _dateTimeProvider.GetCurrent().ToString("yyyy-M");

        // Any achieved day clears the shown flag, so the next full run of missed days can notify
        // again.
        if (achievedDailyGoals.Any(x => x ?? false))
        {
            _preferences.RemoveKey(NotificationWasPresentedKey);
            return;
        }

        // A null entry means that day's outcome is unknown. The run is not reported and the flag
        // is left as it is.
        if (!achievedDailyGoals.All(x => x.HasValue && !x.Value))
            return;

        // Set after a showing, this flag blocks repeats while the three-day window keeps
        // containing only misses.
        if (_preferences.Get(NotificationWasPresentedKey, false))
            return;

        int notificationMonthCounter = _preferences.Get(NotificationMonthCounterKey + currentYearMonth, 0);

        if (notificationMonthCounter >= Max3PerMonth)
            return;

        _localNotificationService.DisplayNotification(new DailyGoalNotAchieved3DaysInRowNotificationModel());
        _preferences.Set(NotificationWasPresentedKey, true);
        // The pre-increment means the stored count includes this showing.
        _preferences.Set(NotificationMonthCounterKey + currentYearMonth, ++notificationMonthCounter);
    }
}
