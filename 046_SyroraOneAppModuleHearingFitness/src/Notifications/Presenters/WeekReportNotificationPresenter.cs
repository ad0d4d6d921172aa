/*
 * Shows the weekly report notification on the device's first day of the week, at most once per
 * such day. It needs the progress-summary consent to be granted, the user to be new or active, and
 * the past seven days to hold at least one precise daily wear-time average. It is skipped on the
 * 1st of a month, so on a day that is both, only the month report presenter can show. A preference
 * flag, cleared by any run on another weekday, stops repeat displays.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
// using Syrora.OneApp.Module.HearingFitness.Core.LogPoints;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
// using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters
{
    internal sealed class WeekReportNotificationPresenter : IHearingFitnessNotificationPresenter
    {
        private readonly IWearTimeQuery _wearTimeQuery;
        private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;
        private readonly IPreferencesWrapper _preferences;
        private readonly ILocalNotificationService _localNotificationService;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly DayOfWeek _firstDayOfWeek;
        private readonly IConsentStorage _consentStorage;
        private readonly IConsentDefinitionProvider _consentDefinitionProvider;

        private const int WeekAccurateResultThreshold = 1;
        public const string NotificationWasPresentedKey = "HearingFitness_WeekReportNotification_WasPresented";

        public WeekReportNotificationPresenter(
            IWearTimeQuery wearTimeQuery,
            IHearingFitnessUserActivityTracker hearingFitnessUserActivityTracker,
            IPreferencesWrapper preferences,
            ILocalNotificationService localNotificationService,
            IDateTimeProvider dateTimeProvider,
            IConsentStorage consentStorage,
            IConsentDefinitionProvider consentDefinitionProvider,
            IDeviceCalendarSettings deviceCalendarSettings)
        {
            _wearTimeQuery = wearTimeQuery;
            _hearingFitnessUserActivityTracker = hearingFitnessUserActivityTracker;
            _preferences = preferences;
            _localNotificationService = localNotificationService;
            _dateTimeProvider = dateTimeProvider;
            // Read once here, so a change to the device's week start is not seen by an instance
            // that already exists.
            _firstDayOfWeek = deviceCalendarSettings.GetFirstDayOfWeek();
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

            var currentDay = _dateTimeProvider.GetCurrent();

            // Clears the flag on every day other than the first weekday, before the flag is read.
            // Example with a Monday start: the notification is shown on Monday and the flag is
            // true; Tuesday's run resets it; the next Monday can show it again. If no run happens
            // between two Mondays, the flag stays set and the second Monday is skipped.
            ResetNotificationsSavedStateIfNeeded(currentDay);

            var alreadyPresented = _preferences.Get(NotificationWasPresentedKey, defaultValue: false);
            if (alreadyPresented)
            {
                return;
            }

            var isFirstDayOfMonth = currentDay.Day == 1;
            var isFirstDayOfWeek = currentDay.DayOfWeek == _firstDayOfWeek;
            // Example with a Monday start: a Monday that is the 1st returns here, while the
            // following Monday, the 8th, goes on to the wear-time check.
            if (isFirstDayOfMonth || !isFirstDayOfWeek)
            {
                return;
            }

            var weekWearTimeConditionIsMet =
                await ReportNotificationPresenterUtils.CheckIfWeekWearTimeConditionIsMet(currentDay, _wearTimeQuery, WeekAccurateResultThreshold);

            if (weekWearTimeConditionIsMet)
            {
                var model = new WeekReportNotificationModel();
                _localNotificationService.DisplayNotification(model);

                // The flag is set only after a display, so if the check fails, later calls that
                // day query again.
                _preferences.Set(NotificationWasPresentedKey, true);
            }
        }

        private void ResetNotificationsSavedStateIfNeeded(DateTime currentDay)
        {
            var currentDayOfWeek = currentDay.DayOfWeek;
            if (currentDayOfWeek != _firstDayOfWeek)
            {
                _preferences.Set(NotificationWasPresentedKey, false);
            }
        }
    }
}
