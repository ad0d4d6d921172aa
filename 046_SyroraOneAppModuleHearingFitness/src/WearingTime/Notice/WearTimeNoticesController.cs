/*
 * Classifies the wear time trend of a period against the one before it: both daily averages come
 * from one query, and the result is Increasing, Decreasing or None, or Unknown when the current
 * period has no estimate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Notice;

public enum HearingFitnessNoticeType
{
    Unknown,
    None,
    Decreasing,
    Increasing
}

public interface IWearTimeNoticesController
{
    Task<HearingFitnessNoticeType> GetType(DateRange period, CancellationToken token);
}

/// <summary>
/// Compares the daily average wear time of a period with the period before it.
/// </summary>
internal sealed class WearTimeNoticesController : IWearTimeNoticesController
{
    private readonly IWearTimeQuery _wearTimeQuery;

    public WearTimeNoticesController(IWearTimeQuery wearTimeQuery)
    {
        _wearTimeQuery = wearTimeQuery;
    }

    public async Task<HearingFitnessNoticeType> GetType(DateRange period, CancellationToken token)
    {
        var previous = period.MoveRange(-1);
        // Previous period first, so results[0] is the earlier period and results[1] the requested
        // one.
        var results = await _wearTimeQuery.QueryPeriodDistributedDailyAverageAsync(new[] { previous.Range, period.Range }, token);
        token.ThrowIfCancellationRequested();
        if (results.Length != 2 || results[1] is not Result<UnsignedDouble> current)
        {
            return HearingFitnessNoticeType.Unknown;
        }

        // A previous period without a result counts as 0, so a current average of 3.5 gives
        // Increasing and a current 0 gives None.
        double previousHours = results[0] is Result<UnsignedDouble> previous0 ? previous0.Value : 0;
        double currentHours = current.Value;
        if (currentHours > previousHours) return HearingFitnessNoticeType.Increasing;
        if (currentHours < previousHours) return HearingFitnessNoticeType.Decreasing;
        return HearingFitnessNoticeType.None;
    }
}
