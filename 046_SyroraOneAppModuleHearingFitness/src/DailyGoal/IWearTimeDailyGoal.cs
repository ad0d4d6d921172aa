/*
 * Declares a daily wear-time goal: an UnsignedDouble hour count and its day.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.Numbers;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;

public interface IWearTimeDailyGoal
{
    UnsignedDouble Hours { get; }
    DateTime Day { get; }
}
