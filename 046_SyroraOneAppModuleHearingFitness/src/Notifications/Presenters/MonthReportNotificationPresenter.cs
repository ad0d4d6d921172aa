/*
 * Shows the monthly report notification on the first day of a month, at most once per such day. It
 * needs the progress-summary consent to be granted, the user to count as new or active, and the
 * previous month to hold at least one day with a precise wear-time result. A preference flag
 * records the display, and any run on another day clears it so the next 1st can show it again. The
 * cheap checks (consent, user type, date, flag) run before the wear-time query.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
// using Syrora.OneApp.Module.HearingFitness.Core.LogPoints;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
// using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters
{
    internal sealed class MonthReportNotificationPresenter : IHearingFitnessNotificationPresenter
    {
        private readonly IWearTimeQuery _wearTimeQuery;
        private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;
        private readonly IPreferencesWrapper _preferences;
        private readonly ILocalNotificationService _localNotificationService;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IConsentStorage _consentStorage;
        private readonly IConsentDefinitionProvider _consentDefinitionProvider;

        public MonthReportNotificationPresenter(
            IWearTimeQuery wearTimeQuery,
            IHearingFitnessUserActivityTracker hearingFitnessUserActivityTracker,
            IPreferencesWrapper preferences,
            ILocalNotificationService localNotificationService,
            IDateTimeProvider dateTimeProvider,
            IConsentStorage consentStorage,
            IConsentDefinitionProvider consentDefinitionProvider)
        {
            _wearTimeQuery = wearTimeQuery;
            _hearingFitnessUserActivityTracker = hearingFitnessUserActivityTracker;
            _preferences = preferences;
            _localNotificationService = localNotificationService;
            _dateTimeProvider = dateTimeProvider;
            _consentStorage = consentStorage;
            _consentDefinitionProvider = consentDefinitionProvider;
        }

        /// <summary>
        /// At least this many days in the past month must have a precise daily wear-time average.
        /// </summary>
        private const int MonthAccurateResultThreshold = 1;

        public bool CountersSyncNeeded => true;
        public const string NotificationWasPresentedKey = "HearingFitness_MonthReportNotification_WasPresented";

        public async Task PresentIfNeeded()
        {
            var isConsentGranted = await _consentStorage.IsConsentGrantedAsync(_consentDefinitionProvider.HfProgressSummaryNotificationConsent);

            // no need to present the notification if the user did not grant the consent or if he is neither new nor active
            if (!isConsentGranted || !_hearingFitnessUserActivityTracker.IsNewOrActiveUser())
            {
                return;
            }

            var currentDay = _dateTimeProvider.GetCurrent();

            var isFirstDayOfMonth = currentDay.Day == 1;

            // Runs before the flag is read, so the flag is cleared on every day but the 1st.
            // Example: the notification is shown on the 1st and the flag is true; a second call
            // that day returns early; a call on the 2nd sets the flag back to false; the next
            // month's 1st can show it again. If no call runs between two 1sts, the flag stays true
            // and the second 1st is skipped.
            ResetNotificationsSavedStateIfNeeded(isFirstDayOfMonth);

            var alreadyPresented = _preferences.Get(NotificationWasPresentedKey, defaultValue: false);

            if (alreadyPresented || !isFirstDayOfMonth)
            {
                return;
            }

            var monthWeartimeConditionIsMet = await ReportNotificationPresenterUtils.CheckIfMonthWearTimeConditionIsMet(currentDay, _wearTimeQuery, MonthAccurateResultThreshold);

            if (monthWeartimeConditionIsMet)
            {
                var model = new MonthReportNotificationModel();
                _localNotificationService.DisplayNotification(model);

                // The flag is set only after a display, so if the wear-time check fails, later
                // calls on the same 1st query again.
                _preferences.Set(NotificationWasPresentedKey, true);
            }
        }

        private void ResetNotificationsSavedStateIfNeeded(bool isFirstDayOfMonth)
        {
            if (!isFirstDayOfMonth)
            {
                _preferences.Set(NotificationWasPresentedKey, false);
            }
        }
    }
}
