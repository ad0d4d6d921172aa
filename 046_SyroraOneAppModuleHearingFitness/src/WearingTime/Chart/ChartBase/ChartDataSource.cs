/*
 * Loads chart data in chunks around the currently selected period, and publishes the chart's X
 * position, a loading flag and the loaded chunks. The constructor wires one pipeline: a change of
 * range type or a reload clears everything, then each valid period estimates a position, waits out
 * a short throttle, and loads the period plus one period on each side. In-flight loads are tracked
 * by range with cancellation sources, so a range is never loaded twice at once and loads far from
 * the view are cancelled. The published period stream is connected only after the pipeline
 * subscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Enums;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;

/// <summary>
/// Prvotni implementace, ktera loaduje data pomoci reference bodu (offsetu).
/// </summary>
public sealed class ChartDataSource : IDisposable
{
    /// <summary>
    /// Receives the range split into day or week intervals and returns the points for all of them.
    /// </summary>
    private readonly Func<IEnumerable<Range<DateTimeOffset>>, CancellationToken, Task<IEnumerable<ChartDataPoint>>> _getDataFunc;
    /// <summary>
    /// Only a period left unchanged for 70 ms reaches loading, so fast scrolling loads only where
    /// it stops.
    /// </summary>
    private readonly TimeSpan _loadDataThrottleTime = TimeSpan.FromMilliseconds(70);

    private readonly CompositeDisposable _compositeDisposable = new();
    /// <summary>
    /// Starts at 0; being a BehaviorSubject, its current Value is compared before a new position is
    /// pushed.
    /// </summary>
    private readonly BehaviorSubject<int> _positionStream = new(0);
    private readonly Subject<IReadOnlyCollection<DataChunk>> _dataChunksStream = new();
    private readonly Subject<bool> _loadingDataStream = new();
    /// <summary>
    /// The initial Unit lets CombineLatest fire on the first range type without a ReloadData call.
    /// </summary>
    private readonly BehaviorSubject<Unit> _reloadSubject = new(Unit.Default);

    private readonly ConcurrentBag<DataChunk> _chunks = new();
    /// <summary>
    /// Guarded by locking the dictionary itself; an entry exists only while its range is loading.
    /// </summary>
    private readonly Dictionary<Range<DateTimeOffset>, CancellationTokenSource> _chunksLoadingTokens = new();

    public IObservable<int> PositionStream => _positionStream.AsObservable();
    public IObservable<IEnumerable<DataChunk>> DataChunksStream => _dataChunksStream.AsObservable();
    public IObservable<bool> LoadingDataStream => _loadingDataStream.AsObservable();

    public ChartDataSource(
        IObservable<DateRange> timePeriods,
        Func<IEnumerable<Range<DateTimeOffset>>, CancellationToken, Task<IEnumerable<ChartDataPoint>>> getDataFunc)
    {
        _getDataFunc = getDataFunc;

        // One shared subscription feeds both the range-type branch and the period branch.
        var timePeriodsPublished = timePeriods.Publish();
        var uniqueRangeTypeStream = timePeriodsPublished
            .Select(x => x.DateRangeType)
            .DistinctUntilChanged();

        uniqueRangeTypeStream
            .CombineLatest(_reloadSubject)
            .ObserveOn(RxApp.TaskpoolScheduler)
            .Do(_ => ClearAllData())
            // The periods join on the task pool as well: combined on the thread that sets them (the view's binding,
            // inside the view model's change-notification lock) they went on into the Throttle, which forwards on the
            // pool under its own lock back into the view model's properties: the two locks in opposite orders deadlocked.
            .CombineLatest(timePeriodsPublished.ObserveOn(RxApp.TaskpoolScheduler))
            .Select(x => x.Item2)
            .Where(x => x.DateRangeType != DateRangeType.Invalid)
            .Do(x => _positionStream.OnNext(GetReferencePosition(x.DateRangeType, x.Range.From)))
            .Throttle(_loadDataThrottleTime, RxApp.TaskpoolScheduler)
            .Do(_ => _loadingDataStream.OnNext(true))
            .SelectAsync(LoadDataAsync)
            .Do(_ => _loadingDataStream.OnNext(false))
            .Do(x => _dataChunksStream.OnNext(x.ToImmutableArray()))
            .Subscribe()
            .DisposeWith(_compositeDisposable);

        timePeriodsPublished.Connect();
    }

    /// <summary>
    /// Re-emits the latest range type, which clears all data and reloads the current period.
    /// </summary>
    public void ReloadData() => _reloadSubject.OnNext(Unit.Default);

    private async Task LoadDataForRangeIfNeededAsync(DateRange dateRange, Range<DateTimeOffset> timePeriod)
    {
        CancellationTokenSource tokenSource;
        lock (_chunksLoadingTokens)
        {
            // Skips a range already loading or already held as a chunk.
            if (_chunksLoadingTokens.ContainsKey(dateRange.Range) ||
                _chunks.Select(x => x.WholeDataRange).Contains(dateRange.Range))
            {
                return;
            }

            tokenSource = new CancellationTokenSource();
            _chunksLoadingTokens.Add(dateRange.Range, tokenSource);
        }

        var intervals = dateRange.DateRangeType switch
        {
            DateRangeType.Day => dateRange.Range.ExtractDays(),
            DateRangeType.Week => dateRange.Range.ExtractWeeks(),
            _ => dateRange.Range.ExtractDays()
        };

        IEnumerable<ChartDataPoint> results;
        try
        {
            results = await _getDataFunc(intervals, tokenSource.Token);
        }
        catch (Exception)
        {
            lock (_chunksLoadingTokens)
            {
                if (_chunksLoadingTokens.TryGetValue(dateRange.Range, out var current) && current == tokenSource)
                {
                    _chunksLoadingTokens.Remove(dateRange.Range);
                }
            }

            return;
        }
        // A null result gives a null list and no chunk.
        var list = results?.ToList();

        // Results of a cancelled load are discarded.
        if (list is { Count: > 0 } && !tokenSource.Token.IsCancellationRequested)
        {
            var referencePosition = GetReferencePosition(dateRange.DateRangeType, list.Min(x => x.TimeRange.From));

            var dataRange = new DataChunk(list, dateRange.Range, dateRange.DateRangeType, referencePosition);
            _chunks.Add(dataRange);

            lock (_chunksLoadingTokens)
            {
                if (_chunksLoadingTokens.TryGetValue(dateRange.Range, out tokenSource))
                {
                    tokenSource.Cancel();
                    _chunksLoadingTokens.Remove(dateRange.Range);
                }
            }

            // Only the chunk for the requested period moves the position; neighbours pass that
            // period and never match.
            if (dataRange.WholeDataRange == timePeriod && (_positionStream.Value != dataRange.XPosition))
            {
                _positionStream.OnNext(dataRange.XPosition);
            }
        }
    }

    private async Task<IEnumerable<DataChunk>> LoadDataAsync(DateRange dateRange)
    {
        // MoveRange steps by the range's own type, so a week view loads the previous and next
        // weeks.
        var weekBefore = dateRange.MoveRange(-1);
        var weekAfter = dateRange.MoveRange(1);

        // Cancel unnecessary data
        CancelUnnecessaryLoadings(new Range<DateTimeOffset>(weekBefore.Range.From, weekAfter.Range.To));
        // The three loads run concurrently, each guarded against duplicates.
        await Task.WhenAll(
            LoadDataForRangeIfNeededAsync(dateRange, dateRange.Range),
            LoadDataForRangeIfNeededAsync(weekBefore, dateRange.Range),
            LoadDataForRangeIfNeededAsync(weekAfter, dateRange.Range));

        return _chunks;
    }

    /// <summary>
    /// Cancels in-flight loads reaching outside loadRange; with the window spanning one period each
    /// side, a load three periods back is cancelled.
    /// </summary>
    private void CancelUnnecessaryLoadings(Range<DateTimeOffset> loadRange)
    {
        lock (_chunksLoadingTokens)
        {
            _chunksLoadingTokens.Keys.Where(x => x.From < loadRange.From || x.To > loadRange.To).ForEach(x =>
            {
                _chunksLoadingTokens[x].Cancel();
                _chunksLoadingTokens.Remove(x);
            });
        }
    }

    /// <summary>
    /// Called when the range type changes or on reload, so chunks of different types never mix.
    /// </summary>
    private void ClearAllData()
    {
        lock (_chunksLoadingTokens)
        {
            _chunksLoadingTokens.ForEach(x =>
            {
                _chunksLoadingTokens[x.Key].Cancel();
                _chunksLoadingTokens.Remove(x.Key);
            });
        }

        _chunks.Clear();
    }

    /// <summary>
    /// Returns the position relative to whichever chunk the bag yields first, or 0 without chunks.
    /// </summary>
    private int GetReferencePosition(DateRangeType dateRangeType, DateTimeOffset startDate)
    {
        if (_chunks.IsEmpty)
        {
            return 0;
        }

        var chunk = _chunks.FirstOrDefault();
        // Covers the bag being emptied between the emptiness check and this read.
        if (chunk == null)
        {
            return 0;
        }

        var deltaDays = (startDate - chunk.WholeDataRange.From);

        // Example: a Day start 16 days after the chunk start gives 2; a Week start 61 days after
        // gives 2.005, rounded to 2; chunk position 5 makes 7.
        var deltaInWeekRanges = dateRangeType switch
        {
            DateRangeType.Day => deltaDays.Days / 7, // Calculates how many weeks are included for Day-Type
            DateRangeType.Week => (int) Math.Round(deltaDays.TotalDays / 30.416666666666668, 0, MidpointRounding.ToEven), // Calculates how many months are included for Week-Type.
            _ => 0
        };

        return chunk.XPosition + deltaInWeekRanges;
    }

    public void Dispose()
    {
        // Ends the pipeline subscription, stopping further loads and emissions.
        _compositeDisposable.Dispose();
        _dataChunksStream.Dispose();
    }
}

/// <summary>
/// One loaded range: its points, the whole range requested (used for duplicate checks and matching
/// the current period), its type and its X position.
/// </summary>
public record DataChunk(
    IReadOnlyList<ChartDataPoint> Data,
    Range<DateTimeOffset> WholeDataRange,
    DateRangeType DateRangeType,
    int XPosition);
