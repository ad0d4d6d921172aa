/*
 * Runs one speechmap measurement and waits for it to end. The constructor checks the input,
 * subscribes to results, progress, cancel and binaural-assist events, and starts the test.
 * Progress copies live curves into the caller's LiveCurvesResolver and restarts a countdown timer;
 * results or a cancel stop it, and an assist request pauses it. The wait has no fixed limit and
 * ends when a result, cancel, exception event or the timer callback signals.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class MeasurementAction : SpeechmapActionBase
    {
        /// <summary>
        /// The caller's curve set when one is given, filled in place so the caller can read live
        /// curves while the test runs.
        /// </summary>
        private readonly Sideable<LiveCurvesSet> liveCurvesResolver;
        private readonly EqualizeSetup equalizeSetup;
        /// <summary>
        /// Stays null when the inputs are rejected, which is why Dispose uses a null-conditional
        /// call.
        /// </summary>
        private CountdownTimer countdownTimer;

        public IMeasurementResults Output { get; private set; }

        public MeasurementAction(ISpeechmap speechmap, MeasurementInput measurementInput)
            : base(speechmap)
        {
            // Rejected input signals at once. WaitForExecutionResult then returns
            // SpeechmapMeasurementInputsAreInvalid without any request being sent or events
            // subscribed.
            if (measurementInput.Level == null || measurementInput.Mode == null)
            {
                executionResult = new ExecutionResult { Value = ExecutionResultValue.SpeechmapMeasurementInputsAreInvalid };
                autoResetEvent.Set();
                return;
            }

            speechmap.onMeasurementResults += OnMeasurementResults;
            speechmap.onMeasurementProgress += OnMeasurmentProgress;
            speechmap.onCancelTest += OnCancelTest;
            speechmap.onBinauralSoundFieldAssist += OnBinauralSoundFieldAssist;

            liveCurvesResolver = measurementInput.LiveCurvesResolver ?? new Sideable<LiveCurvesSet>
            {
                Left = new LiveCurvesSet(),
                Right = new LiveCurvesSet()
            };

            // Fills a missing side so the progress handler can assign both sides without null
            // checks.
            liveCurvesResolver.Left = liveCurvesResolver.Left ?? new LiveCurvesSet();
            liveCurvesResolver.Right = liveCurvesResolver.Right ?? new LiveCurvesSet();

            equalizeSetup = measurementInput.EqualizeSetup;

            // Uses the same 30000 figure as the base TimeoutWait. WaitForExecutionResult is
            // overridden without a limit, so this callback is the only timeout path.
            countdownTimer = new CountdownTimer(
            () =>
                {
                    executionResult = new ExecutionResult { Value = ExecutionResultValue.SpeechmapMeasurementTimedOut };
                    autoResetEvent.Set();
                }, 30000);

            this.speechmap.setMeasurementTest(
                measurementInput.Mode,
                measurementInput.Side,
                measurementInput.TestNumber,
                    measurementInput.Stimulus,
                    measurementInput.Level,
                    measurementInput.Duration,
                    new MuteHearingInstrument(measurementInput.EqualizeSetup.MuteAction),
                    new UnmuteHearingInstrument(measurementInput.EqualizeSetup.UnmuteAction));
        }

        private void OnCancelTest(object sender, bool e)
        {
            // A cancel also reports Success; Output cleared to null is what tells it apart from a
            // completed measurement.
            Output = null;
            executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };

            autoResetEvent.Set();
            countdownTimer.Stop();
        }

        private void OnMeasurementResults(object sender, IMeasurementResults e)
        {
            Output = e;
            executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };

            autoResetEvent.Set();
            countdownTimer.Stop();
        }

        private void OnMeasurmentProgress(object sender, IMeasurementProgress e)
        {
            // Each report overwrites the previous curves rather than adding to them.
            liveCurvesResolver.Left.LTASS = e.left_ltass;
            liveCurvesResolver.Right.LTASS = e.right_ltass;
            liveCurvesResolver.Left.Percentile30 = e.left_percentile30;
            liveCurvesResolver.Right.Percentile30 = e.right_percentile30;
            liveCurvesResolver.Left.Percentile99 = e.left_percentile99;
            liveCurvesResolver.Right.Percentile99 = e.right_percentile99;

            countdownTimer.Restart();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onMeasurementResults -= OnMeasurementResults;
            speechmap.onMeasurementProgress -= OnMeasurmentProgress;
            speechmap.onCancelTest -= OnCancelTest;
            speechmap.onBinauralSoundFieldAssist -= OnBinauralSoundFieldAssist;
            base.UnsubscribeEventHandlers();
        }

        /// <summary>
        /// Disposes the timer before the base detaches handlers and disposes the wait handle.
        /// </summary>
        public override void Dispose()
        {
            countdownTimer?.Dispose();
            base.Dispose();
        }

        private void OnBinauralSoundFieldAssist(object sender, bool binauralSoundFieldAssistRequire)
        {
            HandleBinauralSoundFieldAssistStatus(binauralSoundFieldAssistRequire);

            // After adjusting the timer, tells the equalize setup whether binaural equalisation is
            // now required.
            equalizeSetup.BinauralEqualisationChanged(binauralSoundFieldAssistRequire);
        }

        public override ExecutionResult WaitForExecutionResult()
        {
            autoResetEvent.WaitOne();
            return executionResult;
        }

        /// <summary>
        /// True means assist is required, so the timer is stopped while it is pending; false
        /// restarts it.
        /// </summary>
        private void HandleBinauralSoundFieldAssistStatus(bool binauralSoundFieldAssistRequire)
        {
            if (binauralSoundFieldAssistRequire)
            {
                countdownTimer.Stop();
            }
            else
            {
                countdownTimer.Restart();
            }
        }
    }
}
