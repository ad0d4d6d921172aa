/*
 * Implements the error state, which reports the stored error and then leaves at once. Entering it
 * passes LastErrorInfo to context.DeviceErrorOccurred and then redirects: to NotConnected when it
 * came from NotConnected, otherwise to Connected. Measuring calls do nothing or return empty
 * results. Its own HandleError factory records a failure, cleans the accessor state and reports
 * the failure again.
 */
using Gallavia.Speechmap;
using Gallavia.FittingSystem;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class ErrorState : State
    {
        public ErrorState(IStateContext context)
            : base(context, StateType.Error)
        {
        }

        /// <summary>
        /// Read in EnterState; if nothing assigned it before the transition, DeviceErrorOccurred
        /// receives null.
        /// </summary>
        public ExecutionResult LastErrorInfo { get; set; }

        public override bool Connect(LaunchConfiguration launchConfiguration)
        {
            var connected = false;
            HandleExecution(context.Accessor.Connect(launchConfiguration), () =>
            {
                connected = true;
                context.GoToState(StateType.Connected);
            }, HandleError());
            return connected;
        }

        public override void Disconnect()
        {
            HandleExecution(context.Accessor.Disconnect(), () => { }, HandleError());
            // Moves to NotConnected whatever the disconnect result, after any error has already
            // been reported.
            context.GoToState(StateType.NotConnected);
        }

        public override IMeasurementResults[] Measure(StrictSide[] sides, LevelId inputLevel, EqualizeSetup equalizeSetup)
        {
            return null;
        }

        public override void StopMeasurement()
        {
        }

        public override Level[] GetMeasurementLevels(MeasurementMode mode, StimulusId stimulusId)
        {
            return System.Array.Empty<Level>();
        }

        public override bool CanStartMeasurement() => false;

        public override void SkipBinauralSoundFieldAssist()
        {
        }

        public override void EnterState(StateType newState, StateType oldState)
        {
            context.DeviceErrorOccurred(LastErrorInfo);
            // Example: NotConnected → Error → NotConnected, but Connected → Error → Connected; any
            // other previous state also ends in Connected.
            if (oldState == StateType.NotConnected)
            {
                context.GoToState(StateType.NotConnected);
            }
            else
            {
                context.GoToState(StateType.Connected);
            }
        }

        public override void LeaveState(StateType newState)
        {
            base.LeaveState(newState);
        }

        /// <summary>
        /// Builds a new delegate for each call, so Connect and Disconnect both record the failing
        /// result in LastErrorInfo before reporting it.
        /// </summary>
        private System.Action<ExecutionResult> HandleError()
        {
            return executionResult =>
            {
                LastErrorInfo = executionResult;
                context.Accessor.CleanState();
                context.DeviceErrorOccurred(LastErrorInfo);
            };
        }
    }
}
