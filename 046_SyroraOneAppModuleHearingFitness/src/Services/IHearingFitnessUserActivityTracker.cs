/*
 * Tracks hearing fitness use: callers report visits and goal setting, then read the user type, the
 * weekly visit check and the first goal date.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Services;

public interface IHearingFitnessUserActivityTracker
{
    HearingFitnessUserType UserType { get; }
    bool WasInHfThreeTimesInLastWeek { get; }
    DateTime? FirstDailyGoalDate { get; }
    Task HearingFitnessShown();
    Task DailyGoalSet();
}
