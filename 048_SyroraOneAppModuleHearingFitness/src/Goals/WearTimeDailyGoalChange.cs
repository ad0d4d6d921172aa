/*
 * Immutable record of a daily wear-time goal in hours and its day.
 */
using Syrora.OneApp.Lib.InternalFramework.Numbers;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;

public sealed class WearTimeDailyGoalChange
{
  public UnsignedDouble GoalHours { get; }
  public DateTime Day { get; }

  public WearTimeDailyGoalChange(UnsignedDouble goalHours, DateTime day)
  {
    GoalHours = goalHours;
    // Date drops the time of day, so 14:30 becomes midnight of the same day, and Kind is kept.
    Day = day.Date;
  }
}
