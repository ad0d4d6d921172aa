/*
 * Contract for logging Hearing Fitness events: chart and view selection with its trigger source,
 * daily wear-time goal changes, and newly retrieved counters.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.Numbers;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness;

public interface IHearingFitnessEventLogger
{
    void LogViewTypeEvent(ChartType chartType, ViewType viewType, HearingFitnessViewTypeTriggerSource viewTypeTriggerSource);

    void LogWearTimeGoalEvent(UnsignedDouble previousDailyGoal, UnsignedDouble currentDailyGoal);

    /// <summary>
    /// Info and counters are loosely typed key/value data, and any element of counters may be null.
    /// </summary>
    void LogNewCountersRetrieved(
        IDictionary<string, object> info,
        Dictionary<string, object>?[] counters,
        Version serviceVersion,
        Side side);
}
