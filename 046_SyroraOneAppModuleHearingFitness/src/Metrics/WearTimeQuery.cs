/*
 * Answers wear-time queries over a set of periods for the hearing instruments whose serial numbers
 * are stored in the supported-features record. QueryTimeAsync computes a bound range for each
 * instrument in each period, grades it, and keeps the biggest result.
 * QueryPeriodDistributedDailyAverageAsync reruns that query and divides each precise total into a
 * per-day average, passing inaccurate and empty results through unchanged. The current time from
 * the date-time provider decides the divider for periods that end after tomorrow.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.FunctionComposition;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators;
using Syrora.OneApp.Module.HearingFitness.Core.Sessions;
using System.Linq.Expressions;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics;

internal sealed class WearTimeQuery : IWearTimeQuery
{
    private ISessionsProcessor _sessionsProcessor = default!;
    private IWearTimeCalculator _wearTimeCalculator = default!;
    private IRepository<HearingFitnessSupportedFeatures> _repository = default!;
    private IDateTimeProvider _dateTimeProvider = default!;
    private IAppLogger<WearTimeQuery> _logger = default!;

    public WearTimeQuery(
        ISessionsProcessor sessionsProcessor,
        IWearTimeCalculator calculator,
        IRepository<HearingFitnessSupportedFeatures> repository,
        IDateTimeProvider dateTimeProvider,
        IAppLogger<WearTimeQuery> logger)
    {
        _sessionsProcessor = sessionsProcessor;
        _wearTimeCalculator = calculator;
        _repository = repository;
        _dateTimeProvider = dateTimeProvider;
        _logger = logger;
    }

    public async Task<IReadOnlyList<TimeInPeriod>> QueryTimeAsync(Range<DateTimeOffset>[] periods,
        CancellationToken token = default)
    {
        var hearingInstruments = await GetHearingInstruments();

        // With no stored serial numbers the inner sequence is empty, so PickBiggestTime gives
        // NoResult for every period.
        var result = await periods.SelectAsync(period =>
            hearingInstruments
                .SelectAsync(hi => period.CalculateTimeRange(hi, _sessionsProcessor, _wearTimeCalculator, token))
                .SelectAsync(range => range.DetermineRangePrecision(period, _logger))
                .MapAsync(result => result.PickBiggestTime())
                .MapAsync(time => new TimeInPeriod(period, time))
        );

        return result.ToList().AsReadOnly();
    }

    public async Task<IResult[]> QueryPeriodDistributedDailyAverageAsync(Range<DateTimeOffset>[] periods,
        CancellationToken token = default)
    {
        var dailyResults = await QueryTimeAsync(periods, token);

        // An empty period array gives an empty array without any averaging.
        if (dailyResults.Count == 0)
        {
            return [];
        }

        List<IResult> results = [];
        foreach (var result in dailyResults)
        {
            var averageResult = await ProcessTimeInPeriodAsync(result);
            results.Add(averageResult);
        }

        return results.ToArray();
    }

    private Task<IResult> ProcessTimeInPeriodAsync(TimeInPeriod timeInPeriod)
    {
        if (timeInPeriod.Time is not PreciseResult<UnsignedDouble> preciseResult)
        {
            return Task.FromResult(timeInPeriod.Time);
        }

        // .Days truncates, so a 23-hour period counts as 0 days and falls back to a divider of 1.
        var daysInPeriod = (timeInPeriod.To - timeInPeriod.From).Days;
        var divider = CalculateDivider(timeInPeriod.To, daysInPeriod);

        // Example: a 7-day period with value 42 and accuracy 7 becomes value 6 and accuracy 1.
        var newValue = ((double)preciseResult.Value / divider).AsUnsignedSaturating();
        var newAccuracy = ((double)preciseResult.Accuracy / divider).AsUnsignedSaturating();

        IResult result = new PreciseResult<UnsignedDouble>(newValue, newAccuracy);

        return Task.FromResult(result);
    }

    private int CalculateDivider(DateTimeOffset to, int days)
    {
        var currentDate = _dateTimeProvider.GetOffsetCurrent();
        var tomorrow = currentDate.AddDays(1);
        // When the period ends after tomorrow, the divider is today's day of the month, e.g. 10 on
        // the 10th.
        if (tomorrow < to)
        {
            return currentDate.Day;
        }

        return days == 0 ? 1 : days;
    }

    private async Task<IEnumerable<string>> GetHearingInstruments()
    {
        var result = await _repository.GetAsync(HearingFitnessSupportedFeatures.Id);

        var hearingInstruments = new List<string>();
        // The left serial is added before the right one; a missing record or an empty serial is
        // skipped, so the list holds zero to two entries.
        if (!string.IsNullOrEmpty(result?.LeftSerialNumber))
        {
            hearingInstruments.Add(result.LeftSerialNumber);
        }

        if (!string.IsNullOrEmpty(result?.RightSerialNumber))
        {
            hearingInstruments.Add(result.RightSerialNumber);
        }

        return hearingInstruments;
    }
}
