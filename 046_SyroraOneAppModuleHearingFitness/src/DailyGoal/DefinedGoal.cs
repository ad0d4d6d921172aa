/*
 * Immutable record of a wear-time goal: a number of hours for a given day, both set once by the
 * constructor.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.Numbers;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal
{
    public class DefinedGoal : IWearTimeDailyGoal
    {
        public UnsignedDouble Hours { get; }

        public DateTime Day { get; }

        public DefinedGoal(UnsignedDouble hours, DateTime day)
        {
            Hours = hours;
            Day = day;
        }
    }
}
