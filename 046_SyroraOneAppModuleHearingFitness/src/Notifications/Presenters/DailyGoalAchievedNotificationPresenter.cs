/*
 * Shows a local notification at most once per calendar day, when today's wear time reaches the
 * defined daily goal. It runs only when the goal-achieved consent is granted and the user is new
 * or active. The date of the last showing is read from preferences before any query, so later
 * checks on the same day do not query wear time or goals. CheckIfDailyGoalAchieved queries today's
 * wear time and today's goals and compares them.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;

internal sealed class DailyGoalAchievedNotificationPresenter : IHearingFitnessNotificationPresenter
{
    private readonly IHearingFitnessUserActivityTracker _activityTracker;
    private readonly ILocalNotificationService _localNotificationService;
    private readonly IWearTimeDailyGoalManager _wearTimeDailyGoalManager;
    private readonly IPreferencesWrapper _preferences;
    private readonly IWearTimeQuery _wearTimeQuery;
    private readonly IDateTimeProvider _dateTimeProvider;

    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;

    private const string NotificationPresentedDateKey = "HearingFintess_DailyGoalAchievedNotification_PresentedDate";

    public DailyGoalAchievedNotificationPresenter(IHearingFitnessUserActivityTracker activityTracker,
        ILocalNotificationService localNotificationService, IPreferencesWrapper preferences, IWearTimeQuery wearTimeQuery,
        IWearTimeDailyGoalManager wearTimeDailyGoalManager, IDateTimeProvider dateTimeProvider, 
        IConsentStorage consentStorage,IConsentDefinitionProvider consentDefinitionProvider)
    {
        _activityTracker = activityTracker;
        _localNotificationService = localNotificationService;
        _preferences = preferences;
        _wearTimeQuery = wearTimeQuery;
        _wearTimeDailyGoalManager = wearTimeDailyGoalManager;
        _dateTimeProvider = dateTimeProvider;
        _consentStorage = consentStorage;
        _consentDefinitionProvider = consentDefinitionProvider;
    }

    /// <summary>
    /// True, so the hub skips this presenter while the app is in the background and the counters
    /// sync is older than the configured threshold.
    /// </summary>
    public bool CountersSyncNeeded => true;

    public async Task PresentIfNeeded()
    {
        var isConsentGranted =
            await NotificationPresentersUtils.IsConsentGrantedAsync(_consentStorage,
                _consentDefinitionProvider.HfGoalAchievedNotificationConsent);
        if (!isConsentGranted || !NotificationPresentersUtils.IsNewOrActiveUser(_activityTracker)) return; //return and leave old user

        var currentDay = _dateTimeProvider.GetCurrent();

        var lastNotificationPresentedDate =
            _preferences.Get(NotificationPresentedDateKey, DateTime.MinValue);

        // DateTime.MinValue is the default when no date is stored, meaning the notification was
        // never shown.
        if (lastNotificationPresentedDate != DateTime.MinValue &&
            lastNotificationPresentedDate.Date == currentDay.Date) return;

        var achievedDailyGoal = await CheckIfDailyGoalAchieved(currentDay);

        if (achievedDailyGoal)
        {
            var presentationModel =
                new DailyGoalAchievedNotificationModel();

            _localNotificationService.DisplayNotification(presentationModel);

            // Only the date part is stored, so the comparison above matches any later time on the
            // same day.
            _preferences.Set(NotificationPresentedDateKey, currentDay.Date);
        }
    }

    private async Task<bool> CheckIfDailyGoalAchieved(DateTime currentDay)
    {
        // A single range from the start to the end of the current day, so the query yields one
        // wear time entry, which First reads below.
        var range = new Range<DateTimeOffset>(((DateTimeOffset)currentDay).StartOfDay(), ((DateTimeOffset)currentDay).EndOfDay());
        var wearTimeResult = await _wearTimeQuery.QueryTimeAsync([range]);
        // Becomes null when the result is not a PreciseResult<UnsignedDouble>, and the method then
        // returns false.
        var wearTime = wearTimeResult.First().Time as PreciseResult<UnsignedDouble>;
        var wearTimeValue = wearTime?.Value;
        var goalsQueryResult = await _wearTimeDailyGoalManager.QueryGoalsAsync([currentDay.Date]);
        // Only a DefinedGoal counts. Any other goal result for the day leaves goalTimeValue null.
        var definedGoal = goalsQueryResult.OfType<DefinedGoal>().FirstOrDefault();
        var goalTimeValue = definedGoal?.Hours;
        // True only when both values exist and wear time is at least the goal. A wear time of 5.5
        // against a goal of 4 gives true; 3 against 4, or any missing value, gives false.
        return (wearTimeValue != null && goalTimeValue != null && wearTimeValue >= goalTimeValue);
    }
}
