/*
 * Runs the registered notification presenters on a 30 second timer while device features support
 * wear time, and also on demand through PresentIfNeeded. Start subscribes to the background state
 * and to the features tracker, and both subscriptions are held in one composite disposable that
 * Dispose releases. Each pass checks the time-of-day window and then lets each presenter decide
 * whether to show. Presenters that need counters are skipped when the app is in the background and
 * the last counters sync is older than the configured threshold.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
// using Syrora.OneApp.Lib.Diagnostics.Contracts.Static;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Services;

public sealed partial class HearingFitnessNotificationsHub : IHearingFitnessNotificationHub, IAppStartService, IDisposable
{
    public InitializationOrder Order => InitializationOrder.Higher;

    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;
    private readonly ICountersSynchronizationDateProvider _countersSynchronizationDateProvider;
    private readonly IHearingFitnessFeaturesTracker _featuresTracker;
    private readonly ILocalFeatureToggles _featureToggles;
    private readonly IAppLogger<HearingFitnessNotificationsHub> _logger;
    private readonly IHearingFitnessNotificationPresenter[] _notifications;

    /// <summary>
    /// Time-of-day range from 9 to 20 hours.
    /// </summary>
    private readonly Range<TimeSpan> _timeConstraint = new(TimeSpan.FromHours(9), TimeSpan.FromHours(20));
    private readonly TimeSpan _syncDateThreshold;

    /// <summary>
    /// Updated from the background state stream. It is true while the app is in the background,
    /// which turns on the sync age check in ProcessNotifications.
    /// </summary>
    private bool _shouldCheckCountersSyncDate;

    private readonly CompositeDisposable _subscriptions = new();

    public HearingFitnessNotificationsHub(IEnumerable<IHearingFitnessNotificationPresenter> notifications,
        IDateTimeProvider dateTimeProvider, IAppLifetimeEventsSource lifetimeEventsSource,
        ICountersSynchronizationDateProvider countersSynchronizationDateProvider, IAppConfiguration appConfiguration,
        IHearingFitnessFeaturesTracker featuresTracker, ILocalFeatureToggles featureToggles,
        IAppLogger<HearingFitnessNotificationsHub> logger)
    {
        _dateTimeProvider = dateTimeProvider;
        _appLifetimeEventsSource = lifetimeEventsSource;
        _countersSynchronizationDateProvider = countersSynchronizationDateProvider;
        _featuresTracker = featuresTracker;
        _featureToggles = featureToggles;
        _logger = logger;
        _notifications = notifications.ToArray();
        _syncDateThreshold =
            TimeSpan.FromMinutes(appConfiguration.InAppNotificationsCountersSyncThresholdInMinutes);
    }

    public void Start()
    {
        // With the toggle off nothing is subscribed, so no timer runs and Dispose has nothing to
        // release.
        if (!_featureToggles.HfNotificationsEnabled) return;

        _appLifetimeEventsSource.IsInBackground
            .Do(isInBackground => _shouldCheckCountersSyncDate = isInBackground)
            .Subscribe()
            .DisposeWith(_subscriptions);

        // The first tick comes after 30 seconds and then every 30 seconds after that, on the task
        // pool scheduler.
        var notificationPresentStream = Observable
            .Timer(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30), RxApp.TaskpoolScheduler)
            .Select(_ => Unit.Default)
            .DoAsync(_ => ProcessNotifications());

        // Switch keeps only the latest inner stream. When wear time support turns off, Never
        // replaces the timer and the timer subscription is disposed; when support turns back on, a
        // new timer starts.
        _featuresTracker
            .Select(x => x.IsWearingTimeSupported
                ? notificationPresentStream
                : Observable.Never<Unit>())
            .Switch()
            .Subscribe()
            .DisposeWith(_subscriptions);
    }

    public Task PresentIfNeeded()
    {
        if (!_featureToggles.HfNotificationsEnabled) return Task.CompletedTask;

        // Reads only the first features value. If the tracker completes without one, the default
        // false skips processing.
        return _featuresTracker
            .Select(x => x.IsWearingTimeSupported)
            .FirstOrDefaultAsync()
            .DoAsync(x => x ? ProcessNotifications() : Task.CompletedTask)
            .ToTask();
    }

    private async Task ProcessNotifications()
    {
        _logger.LogOperationStarted();
        if (IsBetweenTimeConstraints())
        {
            await _notifications.ForEachAsync(async x =>
            {
                // In the foreground the flag is false, so all presenters run regardless of how old
                // the sync is.
                if (_shouldCheckCountersSyncDate && x.CountersSyncNeeded && IsSyncDateThresholdExceeded()) return;
                await x.PresentIfNeeded();
            });
        }
        _logger.LogOperationEnded();
    }

    private bool IsSyncDateThresholdExceeded()
    {
        var lastValue = _countersSynchronizationDateProvider.GetValue();
        // True when no sync date exists or the last sync is older than the threshold; with a 30
        // minute threshold, a sync 10 minutes ago returns false.
        return !lastValue.HasValue || _syncDateThreshold < _dateTimeProvider.GetCurrent() - lastValue.Value;
    }

    /// <summary>
    /// Ends both subscriptions, which stops the timer and the background state updates.
    /// </summary>
    public void Dispose() => _subscriptions.Dispose();
}
