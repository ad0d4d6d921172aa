/*
 * Shows a notification when the daily goal was missed on each of the last six days. It follows the
 * same flow as the three-day presenter, but with a monthly cap of 4. It returns early without
 * consent, or for users who are neither new nor active. It then gets six nullable day results. An
 * achieved day clears the shown flag, and an unknown day stops without change. The notification
 * shows only when every day is a miss, the flag is unset, and the month's counter is below the
 * cap. Its flag and counter keys are kept apart from the three-day ones.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;

internal sealed class DailyGoalNotAchieved6DaysNotificationPresenter : IHearingFitnessNotificationPresenter
{
    /// <summary>
    /// With 3 stored for this month, a run shows and stores 4; later runs in the same month are
    /// skipped.
    /// </summary>
    private const int Max6PerMonth = 4;
    private const string NotificationWasPresentedKey =
        "HearingFitness_DailyGoalNotAchieved6DaysNotification_WasPresented";

    private const string NotificationMonthCounterKey =
        "HearingFitness_DailyGoalNotAchieved6DaysNotification_MonthCounter";

    private readonly ILocalNotificationService _localNotificationService;
    private readonly IWearTimeQuery _wearTimeQuery;
    private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;
    private readonly IPreferencesWrapper _preferences;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IWearTimeDailyGoalManager _wearTimeDailyGoalManager;

    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;


    public DailyGoalNotAchieved6DaysNotificationPresenter(ILocalNotificationService localNotificationService,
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
        // Proceeds only when UserType is NewHfUser or ActiveHfUser.
        if (_hearingFitnessUserActivityTracker.UserType is not HearingFitnessUserType.NewHfUser
            and not HearingFitnessUserType.ActiveHfUser) return;

        // Asks for six results, one per day, in the same shape the three-day presenter reads for a
        // window of 3.
        var achievedDailyGoals = await DailyGoalNotAchievedNotificationUtils.GetAchievedDailyGoals(6,
            _dateTimeProvider.GetCurrent(), _wearTimeQuery, _wearTimeDailyGoalManager,
            _hearingFitnessUserActivityTracker.FirstDailyGoalDate);

        string currentYearMonth = _dateTimeProvider.GetCurrent().ToString("yyyy-M");

        // Any achieved day re-arms the notification by removing the shown flag.
        if (achievedDailyGoals.Any(x => x ?? false))
        {
            _preferences.RemoveKey(NotificationWasPresentedKey);
            return;
        }

        // Every day must be a known miss. A single null result returns without touching the flag.
        if (!achievedDailyGoals.All(x => x.HasValue && !x.Value))
            return;

        if (_preferences.Get(NotificationWasPresentedKey, false))
            return;

        int notificationMonthCounter = _preferences.Get(NotificationMonthCounterKey + currentYearMonth, 0);

        if (notificationMonthCounter >= Max6PerMonth)
            return;

        _localNotificationService.DisplayNotification(new DailyGoalNotAchieved6DaysInRowNotificationModel());
        _preferences.Set(NotificationWasPresentedKey, true);
        // Stores the incremented count under this month's key, so a new month starts again from 0.
        _preferences.Set(NotificationMonthCounterKey + currentYearMonth, ++notificationMonthCounter);
    }
}
