/*
 * Queries wear time for several date ranges in one call: the time in each period, and each
 * period's daily average as an IResult, either an estimate or no result.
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

public interface IWearTimeQuery
{
    Task<IReadOnlyList<TimeInPeriod>> QueryTimeAsync(Range<DateTimeOffset>[] periods, CancellationToken token = default);
    /// <summary>
    /// Callers read the results by index, one per period in the order the periods were passed.
    /// </summary>
    Task<IResult[]> QueryPeriodDistributedDailyAverageAsync(Range<DateTimeOffset>[] periods, CancellationToken token = default);
}
