/*
 * Declares goal storage: goals looked up by several dates, a stream of the current goal's hours,
 * and an async setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DryIoc.ImTools;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;

public interface IWearTimeDailyGoalManager
{
    /// <summary>
    /// Match results to dates by each goal's Day, since the signature promises neither one result
    /// per date nor order.
    /// </summary>
    Task<IEnumerable<IWearTimeDailyGoal>> QueryGoalsAsync(IEnumerable<DateTime> dates);
    IObservable<UnsignedDouble> CurrentDailyGoalStream { get; }
    Task SetGoalAsync(UnsignedDouble hours);
}
