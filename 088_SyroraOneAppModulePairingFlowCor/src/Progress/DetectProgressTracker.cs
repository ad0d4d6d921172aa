/*
 * Drives the detection progress bar. It supplies a slower tick source and a lookup in which Active
 * is the only mapped ProgressState.
 */
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.PairingFlow.Core.Progress
{
    public class DetectProgressTracker : ProgressTracker<ProgressState>
    {
        /// <summary>
        /// Ticks every 200 ms, half the rate of the connect tracker.
        /// </summary>
        protected override IObservable<long> DefaultIntervalObservable { get; }
            = Observable.Interval(TimeSpan.FromSeconds(.2));
        protected override Dictionary<ProgressState, StepProgress> StateToProgressLut { get; }
            = new Dictionary<ProgressState, StepProgress>() {
            { ProgressState.Active, new StepProgress(1, 100) },
        };
    }
}
