/*
 * Shows one invitation notification to a new hearing fitness user, no earlier than four hours
 * after the app's first ever launch. A preferences flag set after the showing keeps it from
 * appearing again. All checks are synchronous, so every path returns a completed task.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.UI.Core.Notifications;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;

internal sealed class InvitationToHearingFitnessPresenter : IHearingFitnessNotificationPresenter
{
    private const int MinHoursFromAppFirstRun = 4;
    private readonly ILocalNotificationService _localNotificationService;
    private readonly IVersionTrackingWrapper _versionTrackingWrapper;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;
    private readonly IPreferencesWrapper _preferencesWrapper;

    public const string NotificationWasPresentedKey =
        "HearingFitnees_InvitationNotification_WasPresented";
    
    public InvitationToHearingFitnessPresenter(ILocalNotificationService localNotificationService,
        IVersionTrackingWrapper versionTrackingWrapper, IDateTimeProvider dateTimeProvider,
        IHearingFitnessUserActivityTracker hearingFitnessUserActivityTracker, IPreferencesWrapper preferencesWrapper)
    {
        _localNotificationService = localNotificationService;
        _versionTrackingWrapper = versionTrackingWrapper;
        _dateTimeProvider = dateTimeProvider;
        _hearingFitnessUserActivityTracker = hearingFitnessUserActivityTracker;
        _preferencesWrapper = preferencesWrapper;
    }

    /// <summary>
    /// False, so the hub runs this presenter without checking the counters sync age.
    /// </summary>
    public bool CountersSyncNeeded => false;

    public Task PresentIfNeeded()
    {
        // Users of any other type never get the invitation, and the flag stays unset.
        if (_hearingFitnessUserActivityTracker.UserType != HearingFitnessUserType.NewHfUser)
            return Task.CompletedTask;

        if (_preferencesWrapper.Get(NotificationWasPresentedKey, false))
            return Task.CompletedTask;

        // At 3 hours since first launch the elapsed time is below the minimum and the method
        // returns. At exactly 4 hours it is not less than 4 hours, so the invitation shows.
        if ((_dateTimeProvider.GetCurrentUtc() - _versionTrackingWrapper.FirstEverLaunchDate) <
            TimeSpan.FromHours(MinHoursFromAppFirstRun))
            return Task.CompletedTask;

        _localNotificationService.DisplayNotification(new InvitationToHearingFitnessNotificationModel());
        _preferencesWrapper.Set(NotificationWasPresentedKey, true);
        return Task.CompletedTask;
    }
}
