/*
 * Drives the hearing fitness dashboard by turning date ranges into today's wear-time result.
 * Ranges enter through one subject, fed on navigation and on every counter repository emission.
 * When wear time is supported, each range sets a loading state, is debounced and queried, and only
 * the newest query's result is kept. A loaded result sets the data flags and may finish a
 * performance measurement, which otherwise finishes when chart drawing ends after data arrived.
 * Changes of date, wear time or goal reach the notification hub after a quiet spell.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.Contracts.HearingFitness;
using Syrora.OneApp.Module.HearingFitness.Core.Bindings;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Services;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
// using Syrora.OneApp.Module.HearingFitness.Core.Metrics.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using DynamicData;
using IResult = Syrora.OneApp.Module.HearingFitness.Core.Metrics.IResult;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingFitness.Core.Dashboard;

public sealed class HearingFitnessViewModel : OneAppViewModel, INavigationAware , IContainBackButton, IContainAlertBar
{
    private readonly IHearingFitnessUserActivityTracker _activityTracker;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    /// <summary>
    /// Single source of the range to show; both the query pipeline and Date read from it.
    /// </summary>
    private readonly Subject<Range<DateTimeOffset>> _subject;
    /// <summary>
    /// Set on the first query result, so ControlDrawingEnded finishes the measurement only once
    /// data exists.
    /// </summary>
    private bool _wearTimeDataLoaded;
    
    private readonly DateTimeOffset _dateTimeOffset;
    private readonly bool _isSuccess;
    private readonly DateTime? _lastRunWhen;

    public HearingFitnessViewModel(
        IWearTimeQuery wearTimeQuery,
        IDateTimeProvider dateTimeProvider,
        IDailyGoalAchievedPresentation dailyGoalAchievedPresentation,
        IHearingFitnessNotificationHub hearingFitnessNotificationHub,
        IHearingFitnessUserActivityTracker activityTracker,
        IHearingFitnessFeaturesTracker hearingFitnessFeaturesTracker,
        IPerformanceMeasurementService performanceMeasurementService,
        ICounterRepository counterRepository,
        ICountersSynchronizationDateProvider countersSynchronizationDateProvider,
        IHearingFitnessFlow hearingFitnessFlow,
        IWearTimeDailyGoalManager dailyGoalManager)
    {
        _activityTracker = activityTracker;
        _dateTimeProvider = dateTimeProvider;
        _performanceMeasurementService = performanceMeasurementService;
        
        _subject = new Subject<Range<DateTimeOffset>>();

        GoToWearingTimeCommand = ReactiveCommand.CreateFromTask(() =>
        {
            hearingFitnessFeaturesTracker.MeasurementDataPresented();
            return hearingFitnessFlow.GoToWearingTimeAsync();
        }).WithExecutionBlocker(this);
        GoToLearnMoreCommand = ReactiveCommand.CreateFromTask(() =>
        {
            hearingFitnessFeaturesTracker.LearnMorePresented();
            return hearingFitnessFlow.GoToLearnMoreAsync();
        }).WithExecutionBlocker(this);
        GoBackCommand = ReactiveCommand.CreateFromTask(hearingFitnessFlow.GoBackAsync).WithExecutionBlocker(this);

        ControlDrawingEndedCommand = ReactiveCommand.Create(ControlDrawingEnded);

        // WhenAnyValue also emits the current value, so the default false marks the presentation
        // once at construction, and again on every switch back to false.
        this
            .WhenAnyValue(_ => _.DailyGoalAchievedPresentationToggle)
            .Where(x => !x)
            .Subscribe(_ => dailyGoalAchievedPresentation.MarkAsPlayedToday());

        // Ranges arriving while wear time is unsupported are dropped. The loading state is set
        // before the throttle, so the view shows loading at once, even for a range that a later
        // one supersedes.
        var wearingTimeQuery = _subject
            .Where(_ => WearingTimeFeatureEnabled)
            .Do(_ => WearingTime = new LoadingProperty<IResult>())
            .Throttle(TimeSpan.FromMilliseconds(100))
            .Select(x =>
                Observable
                    .Return(Unit.Default)
                    .SelectAsync(_ => wearTimeQuery.QueryTimeAsync(new[] { x })).Select(time => time.Select(t => t.Time).FirstOrDefault()))
            .Switch();

        // This Do runs before Subscribe assigns WearingTime, so HasData and InaccurateData are
        // already updated when the loaded value appears.
        wearingTimeQuery
            .Do(res =>
            {
                _wearTimeDataLoaded = true;
                HasData = HasWearTimeData(res);
                InaccurateData = res is InaccurateResult<UnsignedDouble>;

                // Without data, the measurement is finished here rather than waiting for the
                // drawing-ended command.
                if (!HasData) FinishPerformanceLogpoint();
            })
            .Subscribe(time => WearingTime = new LoadedProperty<IResult>(time))
            .DisposeWith(Subscriptions);

        // The day shown is the day of the range last queried.
        _subject
            .Select(range => range.From)
            .ToPropertyEx(this, x => x.Date)
            .DisposeWith(Subscriptions);

        dailyGoalManager.CurrentDailyGoalStream
            .ToPropertyEx(this, x => x.Goal)
            .DisposeWith(Subscriptions);

        // The range is computed at each emission, so an emission after midnight moves the
        // dashboard to the new day.
        counterRepository.AllAsync.Select(a => GetDateRangeForToday()).Subscribe(_subject);

        hearingFitnessFeaturesTracker.SupportedFeatures
            .Select(x => x.IsWearingTimeSupported)
            .ToPropertyEx(this, x => x.WearingTimeFeatureEnabled)
            .DisposeWith(Subscriptions);

        // The hub is consulted only after date, wear time and goal have stayed unchanged for 2
        // seconds; the result of PresentIfNeeded is discarded.
        this
            .WhenAnyValue(x => x.Date, x => x.WearingTime, x => x.Goal)
            .Throttle(TimeSpan.FromSeconds(2))
            .Select(a => hearingFitnessNotificationHub.PresentIfNeeded())
            .Subscribe()
            .DisposeWith(Subscriptions);

        // Only sync times from the start of today's clock date pass. For example, a sync at 23:50
        // yesterday is filtered out, and the property keeps its previous value, which starts as
        // null.
        counterRepository.AllAsync
            .Select(a => countersSynchronizationDateProvider.GetValue())
            .Where(syncDateTime => syncDateTime.HasValue &&
                                   syncDateTime.Value >= _dateTimeProvider.GetCurrent().Date)
            .ToPropertyEx(this, x => x.LastDataSynchronization);
    }

    public ICommand GoToWearingTimeCommand { get; }

    public ICommand GoToLearnMoreCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand ControlDrawingEndedCommand { get; }
    
    [ObservableAsProperty]
    public DateTimeOffset Date { get; }

    [Reactive]
    public LoadProperty<IResult> WearingTime { get; private set; }

    [ObservableAsProperty]
    public UnsignedDouble Goal { get; }

    [ObservableAsProperty]
    public bool WearingTimeFeatureEnabled { get; }

    [Reactive]
    public bool DailyGoalAchievedPresentationToggle { get; set; }

    public IAlertBarViewModel AlertBarViewModel { get; }

    [Reactive]
    public bool HasData { get; private set; }

    [Reactive]
    public bool InaccurateData { get; set; }

    [ObservableAsProperty]
    public DateTime? LastDataSynchronization { get; }
    
    public void OnNavigatedTo()
    {
        // Every visit pushes today's range, which reruns the wear-time query.
        _subject.OnNext(GetDateRangeForToday());
        _activityTracker.HearingFitnessShown();
    }

    /// <summary>
    /// Drawing ends that happen before the first result arrives are ignored.
    /// </summary>
    private void ControlDrawingEnded()
    {
        if (_wearTimeDataLoaded)
        {
            FinishPerformanceLogpoint();
        }
    }

    /// <summary>
    /// Only a Result&lt;UnsignedDouble&gt; with a non-zero value counts as data; a zero value, or a
    /// result of any other type, means no data.
    /// </summary>
    private static bool HasWearTimeData(IResult res) => res is Result<UnsignedDouble> result && result.Value != UnsignedDouble.Zero;

    /// <summary>
    /// The ?. skips Finish when ContinueMeasurement returns null.
    /// </summary>
    private void FinishPerformanceLogpoint() => _performanceMeasurementService.ContinueMeasurement("UX.HearingFitness", HearingFitnessLogpointsConstants.OperationId)?.Finish();

    /// <summary>
    /// Both bounds read the clock separately: the start and end of the day of the current offset
    /// time.
    /// </summary>
    private Range<DateTimeOffset> GetDateRangeForToday() => new(_dateTimeProvider.GetOffsetCurrent().StartOfDay(), _dateTimeProvider.GetOffsetCurrent().EndOfDay());
}
