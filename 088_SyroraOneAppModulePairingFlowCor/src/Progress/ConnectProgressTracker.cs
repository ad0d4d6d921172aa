/*
 * Drives the connect-progress indicator by mapping each HearingAidProcessIndicatorState to a
 * StepProgress. It also supplies a tick source that the ProgressTracker base uses to advance
 * progress.
 */
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.PairingFlow.Core.Progress
{
    public class ConnectProgressTracker : ProgressTracker<HearingAidProcessIndicatorState>
    {
        /// <summary>
        /// Ticks every 100 ms.
        /// </summary>
        protected override IObservable<long> DefaultIntervalObservable { get; }
            = Observable.Interval(TimeSpan.FromSeconds(.1));
        /// <summary>
        /// InProgress maps to 1 and 99, below the 100 used for both Success and Failed, so only a
        /// finished connect fills the bar. None maps to 0 and 0.
        /// </summary>
        protected override Dictionary<HearingAidProcessIndicatorState, StepProgress> StateToProgressLut { get; }
            = new Dictionary<HearingAidProcessIndicatorState, StepProgress>() {
            { HearingAidProcessIndicatorState.InProgress, new StepProgress(1, 99) },
            { HearingAidProcessIndicatorState.Success, new StepProgress(100, 100) },
            { HearingAidProcessIndicatorState.Failed, new StepProgress(100, 100) },
            { HearingAidProcessIndicatorState.None, new StepProgress(0, 0) },
        };
    }
}
