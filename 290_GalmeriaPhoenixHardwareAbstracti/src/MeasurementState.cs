/*
 * Implements the measurement state, which ConnectedState.StartMeasurementSession enters. Measure
 * runs one device measurement per requested side in turn, with a live preview around each one, and
 * skips the work when the session already holds results for every side at that level. Connect and
 * Disconnect only log a warning. StopMeasurement returns to Connected on success, and so does
 * reading the completed measurements. Leaving the state always stops the preview.
 */
using System.Collections.Generic;
using System.Linq;
using Gallavia.Speechmap;
// using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.Speechmap;
using MethodBase = System.Reflection.MethodBase;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class MeasurementState : State
    {
        public MeasurementState(IStateContext context)
            : base(context, StateType.Measurement)
        {
        }

        public override bool Connect(LaunchConfiguration launchConfiguration)
        {
            LogMethodCallWarning();
            return false;
        }

        public override void LeaveState(StateType newState)
        {
            context.MeasurementPreview.StopPreview();
        }

        public override void Disconnect()
        {
            LogMethodCallWarning();
        }

        public override IMeasurementResults[] Measure(StrictSide[] sides, LevelId inputLevel, EqualizeSetup equalizeSetup)
        {
            if (context.MeasurementSession.IsCompleted(sides, inputLevel))
            {
                // Returns null rather than an empty array when nothing is left to measure at this
                // level.
                return null;
            }
            
            // The Mpo level is measured at the MPO level the device reports for the mode. testNumber
            // and level are null when the device lists no matching key.
            var deviceLevel = inputLevel == LevelId.Mpo ? MPO?.levels.FirstOrDefault()?.ToLevel().Id ?? inputLevel : inputLevel;
            var testNumber = context.Accessor.TestNumbers.FirstOrDefault(x => x.key == deviceLevel.ToTestNumberKey());
            // MPO level ids switch to the MPO stimulus when one exists; see
            // GetMeasurementStimulus.
            var measurementStimulus = GetMeasurementStimulus(inputLevel);
            var level = measurementStimulus.levels.FirstOrDefault(x => x.key == deviceLevel.ToLevelKey());

            // Both sides share the same slot number, derived from the device level.
            var liveCurvesResolver = new Sideable<LiveCurvesSet>
            {
                Left = new LiveCurvesSet {Slot = deviceLevel.ToTestNumber()},
                Right = new LiveCurvesSet {Slot = deviceLevel.ToTestNumber()}
            };

            IList<IMeasurementResults> measurementResultsList = new List<IMeasurementResults>();
            foreach (var device in context.Accessor.Sides.GetSide(sides))
            {
                // A preview starts for each side before its measurement, and both callbacks stop
                // it, so no preview outlives the call.
                context.MeasurementPreview.Start(liveCurvesResolver, device.ToSide(), inputLevel);
                var input = new MeasurementInput
                {
                    Mode = context.SelectionCache.Mode,
                    Side = device,
                    TestNumber = testNumber,
                    Stimulus = measurementStimulus,
                    Level = level,
                    Duration = null,
                    LiveCurvesResolver = liveCurvesResolver,
                    EqualizeSetup = equalizeSetup
                };
                HandleExecution(context.Accessor.Measure(input, out IMeasurementResults measurementResults),
                    () => context.MeasurementPreview.StopPreview(),
                    result =>
                    {
                        context.MeasurementPreview.StopPreview();
                        // In test-box mode, a binaural equalization failure notifies the equalize
                        // setup instead of going through HandleError.
                        if (TestBoxBinauralEqualizationFailed(result, input.Mode.ToMeasurementMode()))
                        {
                            input.EqualizeSetup.BinauralEqualisationChanged(true);
                        }
                        else
                        {
                            HandleError(result);
                        }
                    }
                );
                // A null result is still added, and then the loop stops. Example: with sides
                // [Left, Right], a failed left measurement returns [null], and the right side is
                // never measured.
                measurementResultsList.Add(measurementResults);
                if (measurementResults is null)
                {
                    break;
                }
            }

            return measurementResultsList.ToArray();
        }

        public override void StopMeasurement()
        {
            Logging?.Debug("Stopping measurement in Measurement state");
            HandleExecution(context.Accessor.StopMeasurement(), HandleSuccess, HandleError);
        }

        public override Level[] GetMeasurementLevels(MeasurementMode mode, StimulusId stimulusId)
        {
            return System.Array.Empty<Level>();
        }

        public override bool CanStartMeasurement() => false;

        private IStimulus GetMeasurementStimulus(LevelId inputLevel)
        {
            // The three MPO level ids use the MPO stimulus when it is available; otherwise, and
            // for all other levels, the selected stimulus is used.
            if (inputLevel == LevelId.MPO_1100 || inputLevel == LevelId.MPO_1600 || inputLevel == LevelId.Mpo)
            {
                if (MPO != null)
                {
                    return MPO;
                }
            }

            return context.SelectionCache.Stimulus;
        }

        private void HandleSuccess()
        {
            context.GoToState(StateType.Connected);
        }

        private void LogMethodCallWarning()
        {
            // Skipping one frame leaves the caller, such as Connect or Disconnect, as frame 0, so
            // its name appears in the warning.
            var methodBase = new System.Diagnostics.StackTrace(1, false).GetFrame(0).GetMethod();
            Logging?.Warn($"\"{methodBase.Name}\" method called from \"{GetType().Name}\" class");
        }

        public override MeasurementOutput[] GetCompletedMeasurements()
        {
            // The state changes to Connected before the base implementation collects the results.
            context.GoToState(StateType.Connected);
            return base.GetCompletedMeasurements();
        }

        public override void SkipBinauralSoundFieldAssist()
        {
            Logging?.Debug("Skipping binaural sound filed assist in Measurement state");
            HandleExecution(context.Accessor.SkipBinauralSoundFieldAssist(), () => { }, HandleError);
        }

        private bool TestBoxBinauralEqualizationFailed(ExecutionResult result, MeasurementMode mode)
        {
            // Only test-box mode treats this failure specially; in other modes it is an ordinary
            // error.
            return result.Value == ExecutionResultValue.BinauralEqualizationFailed && mode == MeasurementMode.TestBoxes;
        }
    }
}
