/*
 * Shows the progress-feedback notification once. It needs the progress-summary consent to be
 * granted, the user to be new or active, at least 28 days to have passed since the first daily
 * goal, and each of the last four weeks to have enough well-worn days. The shown flag is set after
 * the display, and nothing in this class clears it. Wear time is fetched as 28 single-day ranges
 * and checked in blocks of seven.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
// using Syrora.OneApp.Module.HearingFitness.Core.LogPoints;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
// using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using System.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters
{
    internal sealed class ProgressFeedbackNotificationPresenter : IHearingFitnessNotificationPresenter
    {
        /// <summary>
        /// Only the whole-hours part of this value, 6, is compared against each day's result.
        /// </summary>
        public static readonly TimeSpan MinWearTime = TimeSpan.FromHours(6);

        public static readonly TimeSpan ElapsedDaysThreshold = TimeSpan.FromDays(28);

        /// <summary>
        /// Each seven-day block needs at least this many qualifying days.
        /// </summary>
        private const int DaysWithAboveMinWearTime = 3;

        private readonly ILocalNotificationService _localNotificationService;
        private readonly IWearTimeQuery _wearTimeQuery;
        private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;
        private readonly IPreferencesWrapper _preferences;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IConsentStorage _consentStorage;
        private readonly IConsentDefinitionProvider _consentDefinitionProvider;

        public const string NotificationWasPresentedKey = "HearingFitness_ProgressFeedbackNotification_WasPresented";

        public ProgressFeedbackNotificationPresenter(
            ILocalNotificationService localNotificationService,
            IWearTimeQuery wearTimeQuery,
            IHearingFitnessUserActivityTracker hearingFitnessUserActivityTracker,
            IPreferencesWrapper preferences,
            IDateTimeProvider dateTimeProvider,
            IConsentStorage consentStorage,
            IConsentDefinitionProvider consentDefinitionProvider)
        {
            _localNotificationService = localNotificationService;
            _wearTimeQuery = wearTimeQuery;
            _hearingFitnessUserActivityTracker = hearingFitnessUserActivityTracker;
            _preferences = preferences;
            _dateTimeProvider = dateTimeProvider;
            _consentStorage = consentStorage;
            _consentDefinitionProvider = consentDefinitionProvider;
        }

        public bool CountersSyncNeeded => true;

        public async Task PresentIfNeeded()
        {
            var isConsentGranted = await _consentStorage.IsConsentGrantedAsync(_consentDefinitionProvider.HfProgressSummaryNotificationConsent);

            // no need to present the notification if the user did not grant the consent or if he is neither new nor active
            if (!isConsentGranted || !_hearingFitnessUserActivityTracker.IsNewOrActiveUser())
            {
                return;
            }

            var progressFeedbackNotification = new ProgressFeedbackNotificationModel();
            
            var alreadyPresented = _preferences.Get(NotificationWasPresentedKey, defaultValue: false);
            // Compares today's date with the first daily goal date. Example: with the first goal
            // on the 1st and today the 29th of the same month, 28 days have passed and the
            // condition holds; on the 28th it does not.
            var passedCondition = (_dateTimeProvider.GetCurrent().Date - _hearingFitnessUserActivityTracker.FirstDailyGoalDate) >= ElapsedDaysThreshold;
            if (alreadyPresented || !passedCondition)
            {
                return;
            }

            var wearTimeConditionIsMet = await CheckIfMinWearTimeConditionIsMet();

            if (wearTimeConditionIsMet)
            {
                _localNotificationService.DisplayNotification(progressFeedbackNotification);
                _preferences.Set(NotificationWasPresentedKey, true);
            }
        }

        private async Task<bool> CheckIfMinWearTimeConditionIsMet()
        {
            var weekDailyAverages = await _wearTimeQuery.QueryTimeAsync(TransformLast28DaysToRange());

            // Skip and Take cut the results by position into four blocks of seven. The method
            // returns false at the first block with fewer than three days whose precise result is
            // at least 6, and returns true only if all four blocks pass. A non-precise result
            // never counts, and a block left empty by a short result counts 0 and fails. Example:
            // a block with values 7, 6.5 and 2 plus four imprecise days has 2 qualifying days and
            // fails.
            for (var i = 0; i < 4; i++)
            {
                var daysOfWeek = weekDailyAverages.Skip(i * 7).Take(7);
                var daysWithAboveMinWearTime = daysOfWeek.Count(x =>
                    x.Time is PreciseResult<UnsignedDouble> result && result.Value >= MinWearTime.Hours);

                if (daysWithAboveMinWearTime < DaysWithAboveMinWearTime)
                {
                    return false;
                }
            }
            return true;
        }

        private Range<DateTimeOffset>[] TransformLast28DaysToRange()
        {
            var outputRange = new List<Range<DateTimeOffset>>();
            // i starts at 1, so today is left out: the first range is yesterday and the last is 28
            // days back, each running from the start to the end of that day.
            for (var i = 1; i <= 28; i++)
            {
                DateTimeOffset day = _dateTimeProvider.GetCurrent().AddDays(-i);
                outputRange.Add(new Range<DateTimeOffset>(day.StartOfDay(), day.EndOfDay()));
            }

            return outputRange.ToArray();
        }
    }
}
