using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;

namespace Syrora.OneApp.Module.WFU.Core.Progress
{
    /// <summary>
    /// Maps each firmware update step to a percentage band; the bands run in step order and never
    /// overlap, so progress only moves forward as steps advance.
    /// </summary>
    public class UpdateProgressTracker : ProgressTracker<HiUpdateStep>
    {
        /// <summary>
        /// Ticks every four seconds.
        /// </summary>
        protected override IObservable<long> DefaultIntervalObservable { get; } = Observable.Interval(TimeSpan.FromSeconds(4));

        /// <summary>
        /// Succeeded alone reaches 100; every earlier band stops at 99 or below.
        /// </summary>
        protected override Dictionary<HiUpdateStep, StepProgress> StateToProgressLut { get; } = new()
        {
            { HiUpdateStep.Started, new StepProgress(start: 1, end: 3) },
            { HiUpdateStep.WaitingForDeviceToSwitchToUpdateMode, new StepProgress(start: 3, end: 5) },
            { HiUpdateStep.SendingFileToUpdateDevice, new StepProgress(start: 5, end: 90) },
            { HiUpdateStep.UpdateCompleting, new StepProgress(start: 90, end: 98) },
            { HiUpdateStep.Finished, new StepProgress(start: 98, end: 99) },
            { HiUpdateStep.Succeeded, new StepProgress(start: 100, end: 100)}
        };

    }
}
