/*
 * Prompts the user to rate the app once all instruments are activated, checking on start and on
 * return to the foreground, but only when more than 12 hours have passed since the last check.
 * Start builds that time-gated trigger and links it to a rating stream that saves usage, waits for
 * parameters plus a delay, and requests a rating only if every condition is met. Dispose ends the
 * subscription Start created.
 */
using System;
using System.Linq;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed class AppRatingWorker(
    AppUsage.IAppUsageRepository appUsageRepository,
    ISessionStateTracker sessionStateTracker,
    IEnumerable<IAppRatingCondition> appRatingConditions,
    IAppRatingRequester appRatingRequester,
    IAppLifetimeEventsSource appLifetimeEventsSource,
    IDateTimeProvider dateTimeProvider,
    IAppRatingParameterLoader parameterLoader,
    IAppLogger<AppRatingWorker> appLogger) : IAppReadyService, IDisposable
{
    /// <summary>
    /// The rating waits for both the parameter load and this timer, so at least 10 seconds elapse
    /// even when loading is faster.
    /// </summary>
    private static readonly TimeSpan AppRatingAfterAllInstrumentsAreActivatedDelay = TimeSpan.FromSeconds(10);

    private IDisposable? _appRatingStreamSubscription;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first check always passes the 12-hour gate.
    /// </summary>
    private DateTime _lastRequestTime;

    public void Start()
    {
        // Conditions run concurrently, and a rating is requested only when all of them return
        // true.
        var appRatingStream = sessionStateTracker
            .FirstAsync(state => state.AllInstrumentsActivated())
            .DoAsync(_ => appUsageRepository.SaveUsage())
            .ObserveOn(RxApp.TaskpoolScheduler)
            .SelectMany(_ => LoadParametersWithDelay())
            .WithValue().SelectMany(async parameters => await
                Task.WhenAll(appRatingConditions.Select(condition => condition.IsMet(parameters))))
            .Where(results => results.All(result => result))
            .Do(_ => appRatingRequester.RequestAppRating());

        // Errors end the subscription and are logged.
        _appRatingStreamSubscription = OnIntervalAndInForeground()
            .SwitchStream(_ => true, appRatingStream)
            .Subscribe(_ => appLogger.Debug("Asked user for app rating"),
                ex => appLogger.Error(ex, "Failed to ask user for app rating"));
    }

    public void Dispose()
    {
        _appRatingStreamSubscription?.Dispose();
    }

    private IObservable<Unit> OnIntervalAndInForeground()
    {
        // StartWith makes the check run once at startup as well as on each foreground entry.
        return appLifetimeEventsSource
            .WhenEnterForeground()
            .StartWith(true)
            .Select(_ => dateTimeProvider.GetCurrentUtc())
            .Where(HasRequiredTimeFromLastRequestPassed)
            .Do(SaveLastRequestTime)
            .Select(_ => Unit.Default);
    }

    private bool HasRequiredTimeFromLastRequestPassed(DateTime currentDate)
    {
        // Example: checks at 08:00 and 20:30 pass, but one at 15:00 is blocked after seven hours.
        return (currentDate - _lastRequestTime).TotalHours > 12;
    }

    private void SaveLastRequestTime(DateTime currentDate)
    {
        _lastRequestTime = currentDate;
    }

    private IObservable<AppRatingParameters> LoadParametersWithDelay()
    {
        // CombineLatest emits once both sources have produced, and Item1 is the loaded parameters.
        return
            Observable
                .FromAsync(parameterLoader.LoadParameters)
                .CombineLatest(Observable.Timer(AppRatingAfterAllInstrumentsAreActivatedDelay, RxApp.TaskpoolScheduler))
                .FirstAsync()
                .Select(data => data.Item1);
    }
}
