/*
 * Implements the disconnected state. Only Connect reaches the device: it moves to Connected when
 * the accessor reports success and returns whether it did, while failures go to HandleConnectError
 * from the base. Measuring calls do nothing or return null or an empty array, and
 * CanStartMeasurement is false. Disconnect only warns and stops any running preview.
 */
using Gallavia.Speechmap;
using Gallavia.FittingSystem;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class NotConnectedState : State
    {
        public NotConnectedState(IStateContext context)
            : base(context, StateType.NotConnected)
        {
        }

        public override bool Connect(LaunchConfiguration launchConfiguration)
        {
            var connected = false;
            HandleExecution(context.Accessor.Connect(launchConfiguration), () =>
            {
                // connected turns true only in the success callback, so a failed connection
                // returns false and the state stays unchanged here.
                connected = true;
                context.GoToState(StateType.Connected);
            }, HandleConnectError);
            return connected;
        }

        public override void Disconnect()
        {
            Logging?.Warn("Cannot Disconnect while being in disconnected state");
            context.MeasurementPreview.StopPreview();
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
    }
}
