/*
 * Defines the serializable form of a daily wear-time goal change and maps it to and from
 * WearTimeDailyGoalChange. GoalHours is a plain double here: MapToDto casts the domain value to
 * double, and MapToObj converts it back through AsUnsignedSaturating.
 */
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Goals
{
    public sealed class WearTimeDailyGoalChangeDto
    {
        public double GoalHours { get; }
        public DateTime Day { get; }

        public WearTimeDailyGoalChangeDto(double goalHours, DateTime day)
        {
            GoalHours = goalHours;
            Day = day;
        }
    }


    public static class WearTimeDailyGoalChangeMappers
    {
        public static WearTimeDailyGoalChangeDto MapToDto(WearTimeDailyGoalChange data)
        {
            return new WearTimeDailyGoalChangeDto((double)data.GoalHours, data.Day);
        }

        public static WearTimeDailyGoalChange MapToObj(WearTimeDailyGoalChangeDto dto)
        {
            return new WearTimeDailyGoalChange(dto.GoalHours.AsUnsignedSaturating(), dto.Day);
        }
    }
}
