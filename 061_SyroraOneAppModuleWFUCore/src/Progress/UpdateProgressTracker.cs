/*
 * Sets up progress reporting for HiUpdateStep values by giving the base ProgressTracker a
 * four-second tick source and a table of percentage bands, one band per step.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;

namespace Syrora.OneApp.Module.WFU.Core.Progress
{
    public class UpdateProgressTracker : ProgressTracker<HiUpdateStep>
    {
        /// <summary>
        /// Observable.Interval emits 0, 1, 2 and so on every four seconds, and its first value
        /// comes four seconds after subscription, not immediately.
        /// </summary>
        protected override IObservable<long> DefaultIntervalObservable { get; } = Observable.Interval(TimeSpan.FromSeconds(4));

        /// <summary>
        /// The bands follow one another without gaps, since each step's initial value equals the
        /// previous step's limit; ApplyingUpdatePackage takes the widest band, 5 to 90. Succeed is
        /// pinned at 100, and steps not listed here have no band.
        /// </summary>
        protected override Dictionary<HiUpdateStep, StepProgress> StateToProgressLut { get; } = new()
        {
            { HiUpdateStep.Initializing, new StepProgress(initial: 1, limit: 3) },
            { HiUpdateStep.BeginningUpdateSession, new StepProgress(initial: 3, limit: 5) },
            { HiUpdateStep.ApplyingUpdatePackage, new StepProgress(initial: 5, limit: 90) },
            { HiUpdateStep.RestoringFittingData, new StepProgress(initial: 90, limit: 98) },
            { HiUpdateStep.EndingUpdateSession, new StepProgress(initial: 98, limit: 99) },
            { HiUpdateStep.Succeed, new StepProgress(initial: 100, limit: 100)}
        };

    }
}
