/*
 * Drives a wear-time screen with two views. One shows a single day's total wearing time. The other
 * shows a chart over a chosen period. The constructor wires reactive pipelines off `Period`,
 * `DateRangeType`, `ChartType` and `SelectedDate`. `CreateStreams` then splits one shared,
 * throttled data stream into three branches: day totals, column-chart notices and line-chart
 * accuracy. Chart points come from `GetDataForChart`, which `ChartDataSource` calls for the ranges
 * it needs. Every change of range, period or chart type cancels the token of the running query and
 * swaps in a new token source. Performance sensors time the data gathering and each Week or Month
 * tab switch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.HearingFitness.Core.Bindings;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Notice;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ChartType = Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase.ChartType;
using LogChartType = Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models.ChartType;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime;

public sealed class WearingTimeViewModel
    : OneAppViewModel,
      IContainBackButton,
      ISharedPerformanceSensor,
      INavigationAware<WearTimeInitializationParameter>,
      IContainAlertBar
{
    private readonly IWearTimeQuery _timeQuery;
    private readonly IWearTimeDailyGoalManager _wearTimeDailyGoalManager;
    private readonly IHearingFitnessEventLogger _analyticsLogger;
    private readonly IWearTimeNoticesController _noticesController;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IAppLogger<WearingTimeViewModel> _logger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Identifies the measurement that the data stream starts or continues each time a throttled
    /// query begins.
    /// </summary>
    public Guid SensorId { get; } = new Guid("47881282-22ED-4C7B-97B7-55D33109559B");
    public string SensorName { get; } = "UX.HearingFitness.WearTimeFlow";

    /// <summary>
    /// `_timeQueryGatheringPerformanceSensor` is replaced on every throttled data request.
    /// `_wearTimeTabsPerformanceSensor` is replaced on every tab change and finished once the chart
    /// has drawn.
    /// </summary>
    private IPerformanceSensor? _timeQueryGatheringPerformanceSensor;
    private IPerformanceSensor? _wearTimeTabsPerformanceSensor;

    /// <summary>
    /// Queries read `Token` when they start. The data stream cancels, disposes and replaces this
    /// field on every input change, so earlier queries see their token cancelled.
    /// </summary>
    private CancellationTokenSource _dataLoadingTokenSource = new();

    public WearingTimeViewModel(
        IWearingTimeFlow wearingTimeFlow,
        IWearTimeQuery timeQuery,
        IWearTimeDailyGoalManager wearTimeDailyGoalManager,
        IHearingFitnessEventLogger analyticsLogger,
        IWearTimeNoticesController noticesController,
        IDailyGoalAchievedPresentation dailyGoalAchievedPresentation,
        IDateTimeProvider dateTimeProvider,
        IPerformanceMeasurementService performanceMeasurementService,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        ICountersSynchronizationDateProvider countersSynchronizationDateProvider,
        IAppLogger<WearingTimeViewModel> logger
    )
    {
        // Stays in the loading state until the day branch of the data stream delivers its first
        // result.
        DailyWearingTime = new LoadingProperty<IResult>();
        _timeQuery = timeQuery;
        _wearTimeDailyGoalManager = wearTimeDailyGoalManager;
        _noticesController = noticesController;
        _analyticsLogger = analyticsLogger;
        _dateTimeProvider = dateTimeProvider;
        _logger = logger;
        _performanceMeasurementService = performanceMeasurementService;

        // The chart source is fed every `Period` value and fetches points through
        // `GetDataForChart`. Its chunk, position and loading streams are surfaced as properties
        // just below.
        _chartDataSource = new ChartDataSource(this.WhenAnyValue(x => x.Period), GetDataForChart)
            .DisposeWith(Subscriptions);

        _chartDataSource.DataChunksStream.ToPropertyEx(this, x => x.DataChunks).DisposeWith(Subscriptions);
        _chartDataSource.PositionStream.ToPropertyEx(this, x => x.ChartPosition).DisposeWith(Subscriptions);
        _chartDataSource.LoadingDataStream.ToPropertyEx(this, x => x.LoadingData).DisposeWith(Subscriptions);

        // Each navigation command is wrapped with `WithExecutionBlocker(this)`.
        GoBackCommand = ReactiveCommand.CreateFromTask(wearingTimeFlow.GoBackAsync).WithExecutionBlocker(this);
        GoToLearnMoreCommand = ReactiveCommand.CreateFromTask(wearingTimeFlow.GoToLearnMore).WithExecutionBlocker(this);
        // Opens the date picker with the selected day and today as dates. The picker callback sets
        // `SelectedDate` to midnight of the picked date and keeps the current offset.
        SelectDateCommand = ReactiveCommand
            .CreateFromTask(
                () =>
                    wearingTimeFlow.GoToDatePicker(
                        new DatePickerParameter(
                            DateOnly.FromDateTime(SelectedDate.Date),
                            DateOnly.FromDateTime(_dateTimeProvider.GetCurrent().Date),
                            (_, date) =>
                                SelectedDate = new DateTimeOffset(date, TimeOnly.MinValue, SelectedDate.Offset),
                            wearingTimeFlow.GoBackAsync
                        )
                    )
            )
            .WithExecutionBlocker(this);
        GoToDailyGoalCommand = ReactiveCommand
            .CreateFromTask(wearingTimeFlow.GoToDailyGoal)
            .WithExecutionBlocker(this);
        // Forwards a chart swipe offset to `ChangePeriodCommand`, which is assigned from outside.
        // While it is still null, the swipe does nothing.
        ChangePeriodByChartCommand = ReactiveCommand.Create<int>(offset => ChangePeriodCommand?.Execute(offset));
        ChartDrawingEndedCommand = ReactiveCommand.Create(ChartDrawingEnded);

        // Logs a view-type event with the "Tap" trigger on each chart type value, the initial one
        // included.
        this.WhenAnyValue(x => x.ChartType)
            .Do(_ => LogViewTypeEvent(false))
            .Subscribe();

        // The achieved-goal presentation is armed only if it has not played today.
        DailyGoalAchievedPresentationToggle = !dailyGoalAchievedPresentation.DidPlayToday;
        SelectedDate = dateTimeProvider.GetOffsetCurrent();
        // When the presentation is switched off while today is selected, it is recorded as played
        // so it is not armed again today.
        this.WhenAnyValue(x => x.DailyGoalAchievedPresentationToggle)
            .Where(x => !x && SelectedDate.Date == dateTimeProvider.GetCurrent().Date)
            .Do(_ => dailyGoalAchievedPresentation.MarkAsPlayedToday())
            .Subscribe();

        // Until it has played today, moving to today arms the presentation and moving to any other
        // day disarms it.
        this.WhenAnyValue(x => x.SelectedDate)
            .Where(_ => !dailyGoalAchievedPresentation.DidPlayToday)
            .Do(x => DailyGoalAchievedPresentationToggle = x.Date == dateTimeProvider.GetCurrent().Date)
            .Subscribe();

        // Every range change runs `SelectedTabChanged`. Switching to Day also reloads the chart
        // source's data.
        this.WhenAnyValue(x => x.DateRangeType)
            .Do(SelectedTabChanged)
            .Where(x => x == DateRangeType.Day)
            .Do(_ => _chartDataSource.ReloadData())
            .Subscribe();

        // Maps every `DateRangeType` value to true. The property is therefore true from the first
        // emitted value onward.
        this.WhenAnyValue(x => x.DateRangeType).Select(_ => true).ToPropertyEx(this, vm => vm.ChartTypeSwitched);

        this.WhenAnyValue(x => x.SelectedDate)
            .Select(date => date.Date == dateTimeProvider.GetCurrent().Date)
            .ToPropertyEx(this, vm => vm.IsTodayData);

        // Polls the counter sync date every minute, starting at once, on the task pool. Each value
        // is published. Polling stops after the first value whose date is on or after today's
        // midnight, and that value is included.
        Observable.Timer(TimeSpan.Zero, TimeSpan.FromMinutes(1), RxApp.TaskpoolScheduler)
            .Select(_ => countersSynchronizationDateProvider.GetValue())
            .TakeUntil(
                syncDateTime =>
                    syncDateTime.HasValue && syncDateTime.Value >= _dateTimeProvider.GetCurrent().Date
            )
            .ToPropertyEx(this, vm => vm.LastDataSynchronization)
            .DisposeWith(Subscriptions);

        // Must run after `SelectedDate` is set, because the streams it builds read `Period`,
        // `DateRangeType` and `ChartType` immediately.
        CreateStreams(timeQuery, wearTimeDailyGoalManager);

        AlertBarViewModel = alertBarViewModelBuilder.Build();
        // Ties the initial token source to the view model's disposal.
        Subscriptions.Add(_dataLoadingTokenSource);
    }

    /// <summary>
    /// Builds one chart point per range from the daily goals and the distributed daily averages. It
    /// returns null when the token is cancelled between or after the two queries.
    /// </summary>
    public async Task<IEnumerable<ChartDataPoint>?> GetDataForChart(
        IEnumerable<Range<DateTimeOffset>> ranges,
        CancellationToken cancellationToken
    )
    {
        var dateRanges = ranges.ToList();
        // Goals are looked up by each range's start date, in range order, so `goals[i]` pairs with
        // `dateRanges[i]`.
        var goals = (await _wearTimeDailyGoalManager.QueryGoalsAsync(
            dateRanges.Select(x => x.From.DateTime).ToArray()
        )).ToList();

        if (cancellationToken.IsCancellationRequested)
        {
            return null;
        }

        var times = await _timeQuery.QueryPeriodDistributedDailyAverageAsync(
            dateRanges.ToArray(),
            cancellationToken
        );

        // Returns null if cancelled. It also returns null when the number of time results matches
        // neither the range count nor the goal count.
        if (cancellationToken.IsCancellationRequested || dateRanges.Count != times.Length && goals.Count != times.Length)
        {
            return null;
        }

        var chartDataPointsOnSuccess = new List<ChartDataPoint>();
        for (var i = 0; i < times.Length; i++)
        {
            // A result that is not a `Result` produces a point with zero time and zero accuracy. A
            // goal that is not a `DefinedGoal` produces a zero goal, so gaps draw as empty points.
            var inaccurate = times[i] is InaccurateResult<UnsignedDouble>;
            var timeValue = (times[i] as Result<UnsignedDouble>)?.Value ?? UnsignedDouble.Zero;
            var accuracy = (times[i] as Result<UnsignedDouble>)?.Accuracy ?? UnsignedDouble.Zero;
            var goal = (goals[i] as DefinedGoal)?.Hours ?? UnsignedDouble.Zero;
            var dataPoint = new ChartDataPoint(timeValue, accuracy, goal, inaccurate, dateRanges[i]);
            chartDataPointsOnSuccess.Add(dataPoint);
        }

        return chartDataPointsOnSuccess;
    }

    /// <summary>
    /// The new tab sensor is created before the old one is disposed. Day gets no sensor, so
    /// switching to Day only ends any running Week or Month measurement.
    /// </summary>
    public void SelectedTabChanged(DateRangeType dateRangeType)
    {
        var previousLoaderSensor = _wearTimeTabsPerformanceSensor;
        var wearTimeLoaderSensor = CreateWearTimeTabPerformanceSensor(dateRangeType);
        previousLoaderSensor?.Dispose();
        _wearTimeTabsPerformanceSensor = wearTimeLoaderSensor;

        if (dateRangeType == DateRangeType.Day)
        {
            // `SelectedDate` is compared with today's midnight. Any later value, including a time
            // later today such as 14:00, is reset to midnight today.
            if (SelectedDate > _dateTimeProvider.GetCurrent().Date)
            {
                SelectedDate = _dateTimeProvider.GetCurrent().Date;
            }
        }

        // The line chart is kept only in Week view. In any other range it falls back to the column
        // chart.
        if (ChartType == ChartType.Linear && dateRangeType != DateRangeType.Week)
        {
            ChartType = ChartType.Column;
        }

        OnDateRangeChanged(dateRangeType);
    }

    /// <summary>
    /// Applies the navigation parameter with the entering flag, so a Day entry is logged as
    /// entering the feature rather than as a tap. A nonzero `PeriodShift` then moves the period
    /// through `ChangePeriodCommand`.
    /// </summary>
    public void HandleInputParameter(WearTimeInitializationParameter param)
    {
        OnDateRangeChanged(param.DateRangeType, true);
        DateRangeType = param.DateRangeType;
        if (param.PeriodShift != 0)
        {
            ChangePeriodCommand?.Execute(param.PeriodShift);
        }
    }

    private void OnDateRangeChanged(DateRangeType dateRangeType)
    {
        OnDateRangeChanged(dateRangeType, false);
    }

    /// <summary>
    /// `DateRangeType` is assigned even when it already holds this value, so both the tab-change
    /// and entry paths log one view event here.
    /// </summary>
    private void OnDateRangeChanged(DateRangeType dateRangeType, bool isEntering = false)
    {
        DateRangeType = dateRangeType;
        // The daily-goal button is shown only for Day and Week.
        IsDailyGoalButtonVisible = DateRangeType is DateRangeType.Day or DateRangeType.Week;
        LogViewTypeEvent(isEntering);
    }

    private void CreateStreams(IWearTimeQuery timeQuery, IWearTimeDailyGoalManager wearTimeDailyGoalManager)
    {
        // Combines range, period and chart type on the task pool. Each change first cancels the
        // current token and installs a fresh one, even if the throttle later drops it. After 70 ms
        // of quiet, the latest value restarts the measurement. `Publish().AutoConnect()` lets the
        // three branches below share that one upstream.
        var dataStream = this.WhenAnyValue(x => x.DateRangeType, x => x.Period, x => x.ChartType)
            .ObserveOn(RxApp.TaskpoolScheduler)
            .Do(_ =>
            {
                _dataLoadingTokenSource.Cancel();
                _dataLoadingTokenSource.Dispose();
                _dataLoadingTokenSource = new CancellationTokenSource();

                // Right swipe is allowed only outside Day and while the period ends no later than
                // today. For example, a week ending yesterday can be swiped and one ending
                // tomorrow cannot.
                CanChartBeSwipedRight = DateRangeType != DateRangeType.Day && Period.Range.To.Date <= _dateTimeProvider.GetCurrent().Date;
            })
            .Where(x => x.Item2.Range.From != DateTimeOffset.MinValue) // do not trigger on DateRange with MinValue - occurs on initialization (binding of Period)
            .Throttle(TimeSpan.FromMilliseconds(70), RxApp.TaskpoolScheduler)
            .Do(_ =>
            {
                // Disposes the previous gathering measurement before starting or continuing a new
                // one, so only one is held at a time.
                _timeQueryGatheringPerformanceSensor?.Dispose();
                _timeQueryGatheringPerformanceSensor = _performanceMeasurementService.StartOrContinueMeasurement(
                    SensorName,
                    SensorId
                );
            })
            .Do(_ => _timeQueryGatheringPerformanceSensor?.RecordStep("TimeQuery gathering data start"))
            .Publish()
            .AutoConnect();

        // Each new daily goal reloads the chart, so the goal lines redraw, and updates `Goal`.
        wearTimeDailyGoalManager.CurrentDailyGoalStream
            .Do(_ => _chartDataSource.ReloadData())
            .ToPropertyEx(this, x => x.Goal)
            .DisposeWith(Subscriptions);

        // Day branch: queries the total time for the whole period range.
        dataStream
            .Where(x => x.Item1 == DateRangeType.Day)
            .SelectAsync(
                async _ =>
                {
                    try
                    {
                        // The token is read when the query starts; a later change cancels it through
                        // the swap above, and the cancelled query is then skipped.
                        var time = await timeQuery.QueryTimeAsync(
                            new[] { Period.Range },
                            _dataLoadingTokenSource.Token
                        );
                        // An empty answer becomes `NoResult`, which the next steps treat as no
                        // data.
                        if (time.Count == 0)
                        {
                            return new NoResult();
                        }

                        // A precise result is copied into a new `PreciseResult` with the same
                        // value and accuracy. Any other result is passed through unchanged.
                        return time[0].Time is PreciseResult<UnsignedDouble> result
                            ? new PreciseResult<UnsignedDouble>(result.Value, result.Accuracy)
                            : time[0].Time;
                    }
                    catch (OperationCanceledException)
                    {
                        return null;
                    }
                }
            )
            .Where(time => time is not null)
            .Select(time => time!)
            .Do(time =>
            {
                // `HasData` and `InaccurateData` are derived from the same result. Data counts as
                // inaccurate only when it exists and is not precise.
                HasData = time is not NoResult;
                DailyWearingTime = new LoadedProperty<IResult>(time);
                InaccurateData = HasData && time is not PreciseResult<UnsignedDouble>;
            })
            .Catch((OperationCanceledException _) => Observable.Return(new NoResult()))
            .Subscribe()
            .DisposeWith(Subscriptions);

        // Column-chart branch: asks the notices controller which notice fits the period. A
        // cancelled request yields `Unknown`. The property is updated on the main thread.
        dataStream
            .Where(x => x.Item3 == ChartType.Column)
            .SelectAsync(async x =>
            {
                try
                {
                    return await _noticesController.GetType(x.Item2, _dataLoadingTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    return HearingFitnessNoticeType.Unknown;
                }
            })
            .Catch((OperationCanceledException _) => Observable.Return(HearingFitnessNoticeType.Unknown))
            .Do(
                notice =>
                {
                    _logger.Debug("Displaying notice of type: {Notice}", notice);
                }
            )
            .ToPropertyEx(this, vm => vm.NoticeType, scheduler: RxApp.MainThreadScheduler)
            .DisposeWith(Subscriptions);

        // Line-chart branch: fetches per-day points for the period only to decide the accuracy
        // warning. The points themselves are discarded.
        dataStream
            .Where(x => x.Item3 == ChartType.Linear)
            .SelectAsync(async _ =>
            {
                try
                {
                    return await GetDataForChart(Period.Range.ExtractDays(), _dataLoadingTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    return null;
                }
            })
            .Do(
                time =>
                {
                    // Null from cancellation, or a day-count mismatch, clears the warning.
                    // Otherwise a single inaccurate day sets it.
                    InaccurateData = time is not null && time.Any(t => t.Inaccurate);
                }
            )
            .Subscribe()
            .DisposeWith(Subscriptions);
    }

    /// <summary>
    /// Sends the analytics view-type event. An unmapped `DateRangeType` throws
    /// `InvalidCastException`.
    /// </summary>
    private void LogViewTypeEvent(bool isEntering)
    {
        var viewType = DateRangeType switch
        {
            DateRangeType.Day => ViewType.Day,
            DateRangeType.Week => ViewType.Week,
            DateRangeType.Month => ViewType.Month,
            _ => throw new InvalidCastException("Mapping for DateRangeType and ViewType not found")
        };

        // Day view has no chart, so it is logged with the empty chart type.
        var chartType = LogChartType.Empty;
        if (DateRangeType != DateRangeType.Day)
        {
            chartType = ChartType == ChartType.Linear ? LogChartType.LineChart : LogChartType.BarChart;
        }

        // Only Day combined with entering counts as entering the feature. Every other case is
        // logged as a tap.
        var triggerSource = DateRangeType == DateRangeType.Day && isEntering
            ? HearingFitnessViewTypeTriggerSource.EnteringHF
            : HearingFitnessViewTypeTriggerSource.Tap;

        _analyticsLogger.LogViewTypeEvent(chartType, viewType, triggerSource);
    }

    /// <summary>
    /// Finishes the tab measurement only when drawing ends with no load pending. A draw that ends
    /// mid-load leaves it running for a later call.
    /// </summary>
    private void ChartDrawingEnded()
    {
        if (LoadingData == false)
        {
            _wearTimeTabsPerformanceSensor?.Finish();
        }
    }

    /// <summary>
    /// Week and Month each start their own named measurement. Day and any other value get none.
    /// </summary>
    private IPerformanceSensor? CreateWearTimeTabPerformanceSensor(DateRangeType dateRangeType)
    {
        return dateRangeType switch
        {
            DateRangeType.Day => null,
            DateRangeType.Week => _performanceMeasurementService.StartMeasurement("UX.HearingFitness.WearTimeTabChange.Week"),
            DateRangeType.Month => _performanceMeasurementService.StartMeasurement("UX.HearingFitness.WearTimeTabChange.Month"),
            _ => null
        };
    }

    /// <summary>
    /// Starts as null and is expected to be bound from outside. Its initial `MinValue` range is
    /// filtered out of the data stream.
    /// </summary>
    [Reactive]
    public DateRange Period { get; set; } = default!;

    [Reactive]
    public DateRangeType DateRangeType { get; set; }

    /// <summary>
    /// Assigned from outside this class. Every use goes through a null-conditional call.
    /// </summary>
    [Reactive]
    public ICommand ChangePeriodCommand { get; set; } = default!;

    [Reactive]
    public ICommand ChangePeriodByChartCommand { get; set; } = default!;

    [Reactive]
    public DateTimeOffset SelectedDate { get; set; }

    [Reactive]
    public LoadProperty<IResult> DailyWearingTime { get; private set; } = default!;

    [ObservableAsProperty]
    public UnsignedDouble Goal { get; } = default!;

    [Reactive]
    public ChartType ChartType { get; set; } = default!;

    [ObservableAsProperty]
    public HearingFitnessNoticeType NoticeType { get; } = default!;

    /// <summary>
    /// Starts empty until the chart source emits chunks.
    /// </summary>
    [ObservableAsProperty]
    public IEnumerable<DataChunk> DataChunks { get; } = ImmutableArray<DataChunk>.Empty;

    [ObservableAsProperty]
    public int ChartPosition { get; }

    [ObservableAsProperty]
    public bool LoadingData { get; }

    [Reactive]
    public bool IsDailyGoalButtonVisible { get; private set; }

    /// <summary>
    /// True means the achieved-goal presentation may play. Turning it off on today records it as
    /// played.
    /// </summary>
    [Reactive]
    public bool DailyGoalAchievedPresentationToggle { get; set; }

    /// <summary>
    /// Recomputed on the task pool at each data-stream change, as described at the swipe rule in
    /// `CreateStreams`.
    /// </summary>
    [Reactive]
    public bool CanChartBeSwipedRight { get; set; }

    [Reactive]
    public bool HasData { get; private set; }

    /// <summary>Whether the selected day is today.</summary>
    [ObservableAsProperty]
    public bool IsTodayData { get; }

    [Reactive]
    public bool InaccurateData { get; private set; }

    /// <summary>
    /// Null until the provider reports a sync date. It stops updating once the date reaches today.
    /// </summary>
    [ObservableAsProperty]
    public DateTime? LastDataSynchronization { get; }

    public ICommand GoBackCommand { get; }
    public ICommand GoToDailyGoalCommand { get; }
    public ICommand SelectDateCommand { get; }
    public ICommand GoToLearnMoreCommand { get; }

    public ICommand ChartDrawingEndedCommand { get; }

    /// <summary>
    /// Owned by this view model and disposed with `Subscriptions`.
    /// </summary>
    private readonly ChartDataSource _chartDataSource;

    /// <summary>
    /// Becomes true on the first `DateRangeType` value and never returns to false.
    /// </summary>
    [ObservableAsProperty]
    public bool ChartTypeSwitched { get; }
    public IAlertBarViewModel AlertBarViewModel { get; }
}
