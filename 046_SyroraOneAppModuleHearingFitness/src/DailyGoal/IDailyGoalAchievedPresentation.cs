/*
 * Declares a once-per-day flag that can be read and set for today.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.DateTime;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;

public interface IDailyGoalAchievedPresentation
{
    bool DidPlayToday { get; }
    void MarkAsPlayedToday();
}
